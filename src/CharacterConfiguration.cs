/*
 * Describes one character as a set of sprites and tints plus an id, and generates random
 * configurations whose part and color combination has not been produced since the last reset.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

[Serializable]
public struct CharacterConfiguration
{
    /// <summary>
    /// Every configuration returned by GetRandom since the last ResetGenerator, used to reject
    /// repeats.
    /// </summary>
    private static readonly List<CharacterConfiguration> _generatedCharacters = new List<CharacterConfiguration>();
    
    public Sprite eyes, mouth, hair, clothes, skin, nose, accessory;
    public Color skinColor, hairColor, clothesColor;
    
    public int id;
    private static int lastId;
    
    /// <summary>
    /// Identity comparison by id only, unlike compareParts, which checks looks.
    /// </summary>
    public bool Compare(CharacterConfiguration other) => other.id == id;

    private bool compareParts(CharacterConfiguration other)
    {
        return other.eyes == eyes &&
               other.mouth == mouth &&
               other.hair == hair &&
               other.clothes == clothes &&
               other.skin == skin &&
               other.nose == nose &&
               other.accessory == accessory &&
               other.skinColor == skinColor &&
               other.hairColor == hairColor &&
               other.clothesColor == clothesColor;
    }
    
    public static CharacterConfiguration GetRandom()
    {
        CharacterConfiguration character;
        do
        {
            // accessory is never assigned here, so it stays null in every generated configuration.
            character = new CharacterConfiguration
            {
                skin = CharacterParts.Skins[Random.Range(0, CharacterParts.Skins.Length)],
                eyes = CharacterParts.Eyes[Random.Range(0, CharacterParts.Eyes.Length)],
                mouth = CharacterParts.Mouthes[Random.Range(0, CharacterParts.Mouthes.Length)],
                hair = CharacterParts.Hair[Random.Range(0, CharacterParts.Hair.Length)],
                clothes = CharacterParts.Clothes[Random.Range(0, CharacterParts.Clothes.Length)],
                nose = CharacterParts.Nose[Random.Range(0, CharacterParts.Nose.Length)],
                skinColor = CharacterParts.SkinColors[Random.Range(0, CharacterParts.SkinColors.Length)],
                hairColor = CharacterParts.HairColors[Random.Range(0, CharacterParts.HairColors.Length)],
                clothesColor = CharacterParts.ClothesColors[Random.Range(0, CharacterParts.ClothesColors.Length)],

                id = lastId,
            };
        } while (_generatedCharacters.Exists(c => c.compareParts(character)));

        // The id is taken before the uniqueness check, and lastId advances only after acceptance,
        // so ids run 0, 1, 2 without gaps however many candidates were rejected.
        _generatedCharacters.Add(character);
        lastId++;
        
        return character;
    }

    /// <summary>
    /// Clears the history and the ids together, so ids restart at 0 and earlier combinations may
    /// appear again.
    /// </summary>
    public static void ResetGenerator()
    {
        _generatedCharacters.Clear();
        lastId = 0;
    }
}
