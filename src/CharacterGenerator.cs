/*
 * Turns character configurations into scene objects: full NPCs with sprites, collider, particles
 * and behaviours, or sprite-only copies. Parts are child sprites with sorting orders 0 to 5,
 * stacking skin, clothes, mouth, nose, hair and eyes from back to front. PopulateScene uses
 * Gameplay's tutorial flag and ScManager's difficulty to choose how many characters to make and
 * whether they roam.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Rendering;
using Random = UnityEngine.Random;

/**
 * This class handles the instantiation of characters; i.e. different combinations of character parts.
 */
public class CharacterGenerator : MonoBehaviour
{
    public GameObject disappearParticles;
    public GameObject highlightParticles, highlightParticles2;
    public static CharacterGenerator Instance;
    /// <summary>
    /// Total number of characters in a non-tutorial level; PopulateScene may overwrite it from the
    /// difficulty level, and the new value then persists.
    /// </summary>
    public int targetAmount = 10;

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        else if (Instance != this)
        {
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// The sprites sit on a Rotator child, which alone receives RotateSprite, while the collider,
    /// NPC, AudioSource and GirlVoice go on the root.
    /// </summary>
    public GameObject MakeCharacterObject(CharacterConfiguration character)
    {
        GameObject characterObject = new GameObject("Character " + character.id);
        
        GameObject characterRotator = new GameObject("Rotator");
        characterRotator.transform.SetParent(characterObject.transform);

        var skin = MakeSpritePart(character.skin, 0, character.skinColor);
        skin.transform.SetParent(characterRotator.transform);

        var clothes = MakeSpritePart(character.clothes, 1, character.clothesColor);
        clothes.transform.SetParent(characterRotator.transform);

        var mouth = MakeSpritePart(character.mouth, 2);
        mouth.transform.SetParent(characterRotator.transform);

        var nose = MakeSpritePart(character.nose, 3);
        nose.transform.SetParent(characterRotator.transform);

        var hair = MakeSpritePart(character.hair, 4, character.hairColor);
        hair.transform.SetParent(characterRotator.transform);

        var eyes = MakeSpritePart(character.eyes, 5);
        eyes.transform.SetParent(characterRotator.transform);

        // Makes the six renderers sort as one unit against other characters, with their orders 0
        // to 5 applying only inside the group.
        characterObject.AddComponent<SortingGroup>();

        var highlightParticlesInstance = Instantiate(highlightParticles);
        highlightParticlesInstance.transform.SetParent(characterObject.transform);
        highlightParticlesInstance.transform.localPosition = new Vector3(0, 0, 0);
        highlightParticlesInstance.SetActive(false);

        var highlight2ParticlesInstance = Instantiate(highlightParticles2);
        highlight2ParticlesInstance.transform.SetParent(characterObject.transform);
        highlight2ParticlesInstance.transform.localPosition = new Vector3(0, 0, 0);
        highlight2ParticlesInstance.SetActive(false);

        var collider = characterObject.AddComponent<BoxCollider>();
        collider.size = new Vector3(2.45f, 5.2f, 1);

        // highlight and highlight2 are assigned right after AddComponent, before NPC.Update can
        // run and read them; GirlVoice finds the AudioSource added just before it.
        var npc = characterObject.AddComponent<NPC>();
        characterRotator.AddComponent<RotateSprite>();
        npc.configuration = character;
        npc.highlight = highlightParticlesInstance.GetComponent<ParticleSystem>();
        npc.highlight2 = highlight2ParticlesInstance.GetComponent<ParticleSystem>();
        characterObject.AddComponent<AudioSource>();
        characterObject.AddComponent<GirlVoice>();

        // attaching to parent for cleanup
        characterObject.transform.SetParent(transform);
        // The position is reset to the generator's origin; outside tutorials, NPC.Start later
        // moves the object to a random NavMesh point.
        characterObject.transform.localPosition = new Vector3(0, 0, 0);
        characterRotator.transform.localPosition = new Vector3(0, 0, 0);

        characterObject.tag = "Girl";
        characterObject.layer = 8; //Girl layer

        return characterObject;
    }

    /// <summary>
    /// Visual copy only, with no Rotator, collider, particles, NPC, voice, tag or layer.
    /// </summary>
    public GameObject MakeSpriteOnlyObject(CharacterConfiguration character)
    {
        GameObject characterObject = new GameObject("Character");

        var skin = MakeSpritePart(character.skin, 0, character.skinColor);
        skin.transform.SetParent(characterObject.transform);

        var clothes = MakeSpritePart(character.clothes, 1, character.clothesColor);
        clothes.transform.SetParent(characterObject.transform);

        var mouth = MakeSpritePart(character.mouth, 2);
        mouth.transform.SetParent(characterObject.transform);

        var nose = MakeSpritePart(character.nose, 3);
        nose.transform.SetParent(characterObject.transform);

        var hair = MakeSpritePart(character.hair, 4, character.hairColor);
        hair.transform.SetParent(characterObject.transform);

        var eyes = MakeSpritePart(character.eyes, 5);
        eyes.transform.SetParent(characterObject.transform);

        characterObject.AddComponent<SortingGroup>();

        return characterObject;
    }

    private GameObject MakeSpritePart(Sprite sprite, int sortingOrder, Color? tint = null)
    {
        var parent = new GameObject("CharacterPart");

        var spriteRenderer = parent.AddComponent<SpriteRenderer>();
        spriteRenderer.sprite = sprite;
        spriteRenderer.sortingOrder = sortingOrder;

        // Untinted parts keep the SpriteRenderer's default white, so mouth, nose and eyes show the
        // sprite's own colors.
        if (tint.HasValue)
        {
            spriteRenderer.color = tint.Value;
        }

        return parent;
    }

    public void PopulateScene(List<CharacterConfiguration> targets)
    {
        if (!Gameplay.Instance.isTutorial)
        {
            foreach (CharacterConfiguration character in targets)
            {
                MakeCharacterObject(character);
            }

            // Above level 3, each level adds five characters; for example, level 5 gives 10 + 5 *
            // 2 = 20. At level 3 or below, targetAmount keeps whatever value it already has.
            if (ScManager.Instance.GetDifficultyLevel() > 3)
            {
                targetAmount = 10 + 5 * (ScManager.Instance.GetDifficultyLevel() - 3);
            }
            // Fills up to targetAmount with random characters; for example, 20 total with 3
            // targets adds 17. If the targets already reach the total, none are added.
            for (int i = 0; i < targetAmount - targets.Count; i++)
            {
                MakeCharacterObject(CharacterConfiguration.GetRandom());
            }
        }
        else
        {
            // The tutorial uses the first target and one random character, both barred from
            // roaming and set at fixed spots. These positions stay because NPC skips its random
            // spawn placement in tutorials. An empty list makes First throw.
            var npc1 = MakeCharacterObject(targets.First());
            npc1.GetComponent<NPC>().canFreelyMove = false;
            npc1.transform.position = new Vector3(-39, 4, 21);
            var npc2 = MakeCharacterObject(CharacterConfiguration.GetRandom());
            npc2.GetComponent<NPC>().canFreelyMove = false;
            npc2.transform.position = new Vector3(35, 4, 0);
        }
    }
}
