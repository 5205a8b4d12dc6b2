/*
 * Checks character generation, comparison by id, sound lookup by category and the layering of a
 * character's sprite parts. The tests share static engine state, so the assembly attribute turns
 * off parallel runs; without it, one test's Engine.Reset or ResetGenerator could land in the
 * middle of another test.
 */
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class CharacterTests
{
    [Fact]
    public void GetRandomGivesNewLooksWithRisingIdsUntilReset()
    {
        // The ids keep counting across calls from other tests, so the generator is reset first;
        // only then can the first id be expected to be 0.
        CharacterConfiguration.ResetGenerator();
        var characters = Enumerable.Range(0, 300).Select(i => CharacterConfiguration.GetRandom()).ToList();

        Assert.Equal(Enumerable.Range(0, 300), characters.Select(c => c.id));
        // All nine look fields are compared as one tuple, so 300 distinct tuples means no two of
        // the 300 characters look alike.
        Assert.Equal(300, characters.Select(c => (c.skin, c.eyes, c.mouth, c.hair, c.clothes, c.nose, c.skinColor, c.hairColor, c.clothesColor)).Distinct().Count());
        CharacterConfiguration.ResetGenerator();
        Assert.Equal(0, CharacterConfiguration.GetRandom().id);
    }

    [Fact]
    public void CompareGoesByIdAlone()
    {
        var character = CharacterConfiguration.GetRandom();
        var other = CharacterConfiguration.GetRandom();
        var edited = character;
        edited.hair = other.hair;
        edited.skinColor = other.skinColor;

        // The hair and skin colour now differ, yet Compare is still expected to match; two calls
        // to GetRandom give different ids, so the second pair should not match.
        Assert.True(edited.Compare(character));
        Assert.False(other.Compare(character));
    }

    [Fact]
    public void GetSoundPicksFromItsCategorysFolder()
    {
        Engine.Reset();
        var audio = new GameObject("AudioManager").AddComponent<AudioManager>();
        Engine.RunFrame(0);

        // Resources.LoadAll sorts the file paths and names each object after its file, so each
        // name is the first file, in path order, of that category's folder.
        Assert.Equal("positive1", audio.GetSound(0).name);
        Assert.Equal("negative1", audio.GetSound(1).name);
        Assert.Equal("win1", audio.GetSound(2).name);
        Assert.Equal("death1", audio.GetSound(7).name);
    }

    [Fact]
    public void SpriteOnlyObjectStacksSixPartsAndTintsSkinClothesAndHair()
    {
        Engine.Reset();
        var character = CharacterConfiguration.GetRandom();
        var parts = new GameObject().AddComponent<CharacterGenerator>().MakeSpriteOnlyObject(character).GetComponentsInChildren<SpriteRenderer>();

        // Children come back in stacking order, and only skin, clothes and hair are tinted; the
        // other three keep the SpriteRenderer default of white.
        Assert.Equal(Enumerable.Range(0, 6), parts.Select(p => p.sortingOrder));
        Assert.Equal(new[] { character.skin, character.clothes, character.mouth, character.nose, character.hair, character.eyes }, parts.Select(p => p.sprite));
        Assert.Equal(new[] { character.skinColor, character.clothesColor, Color.white, Color.white, character.hairColor, Color.white }, parts.Select(p => p.color));
    }
}
