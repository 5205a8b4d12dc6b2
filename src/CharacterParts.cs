/*
 * Holds the pools of character sprites and tint colors that random characters draw from. The
 * sprite arrays are loaded from Resources in one batch the first time any sprite getter is read,
 * while the color tables are fixed in code.
 */
using UnityEngine;

/**
 * Any of the public properties can be accessed via the class.
 * 
 * This class handles loading of character parts into memory when requested.
 */
public class CharacterParts : MonoBehaviour
{
    /// <summary>
    /// Set only after all six arrays are filled, so later getters skip loading.
    /// </summary>
    private static bool _isLoaded = false;
    private static Sprite[] _eyes;
    private static Sprite[] _hair;
    private static Sprite[] _mouthes;
    private static Sprite[] _skins;
    private static Sprite[] _clothes;
    private static Sprite[] _nose;

    /// <summary>
    /// Channels are written as 0 to 255 and divided by 255f into Unity's 0 to 1 range, e.g. 192 /
    /// 255f ≈ 0.75; alpha defaults to 1.
    /// </summary>
    public static readonly Color[] SkinColors =
    {
        new Color(255 / 255f, 192 / 255f, 170 / 255f),
        new Color(255 / 255f, 209 / 255f, 150 / 255f),
        new Color(136 / 255f, 76 / 255f, 37 / 255f),
    };

    public static readonly Color[] HairColors =
    {
        new Color(149 / 255f, 93 / 255f, 12 / 255f),
        new Color(109 / 255f, 18 / 255f, 18 / 255f),
        new Color(37 / 255f, 6 / 255f, 6 / 255f),
        new Color(21 / 255f, 61 / 255f, 150 / 255f),
        new Color(12 / 255f, 110 / 255f, 74 / 255f),
    };

    public static readonly Color[] ClothesColors =
    {
        new Color(11 / 255f, 49 / 255f, 84 / 255f),
        new Color(100 / 255f, 11 / 255f, 11 / 255f),
        new Color(15 / 255f, 35 / 255f, 1 / 255f),
        new Color(61 / 255f, 0, 65 / 255f),
    };
    
    /// <summary>
    /// Every sprite getter calls LoadSprites first, so reads through the getters always see loaded
    /// arrays; the first access pays the full load cost.
    /// </summary>
    public static Sprite[] Eyes
    {
        get
        {
            LoadSprites();
            return _eyes;
        }
    }

    public static Sprite[] Hair
    {
        get
        {
            LoadSprites();
            return _hair;
        }
    }

    public static Sprite[] Mouthes
    {
        get
        {
            LoadSprites();
            return _mouthes;
        }
    }

    public static Sprite[] Skins
    {
        get
        {
            LoadSprites();
            return _skins;
        }
    }

    public static Sprite[] Clothes
    {
        get
        {
            LoadSprites();
            return _clothes;
        }
    }
    
    public static Sprite[] Nose
    {
        get
        {
            LoadSprites();
            return _nose;
        }
    }

    /// <summary>
    /// Loads all six folders on the first call. An empty folder yields a zero-length array, and
    /// GetRandom then throws when indexing it.
    /// </summary>
    private static void LoadSprites()
    {
        if (_isLoaded)
        {
            return;
        }

        _eyes = Resources.LoadAll<Sprite>("Characters/Eyes");
        // Mouthes reads from the Mouth folder and skins from Base, so folder names differ from the
        // property names.
        _mouthes = Resources.LoadAll<Sprite>("Characters/Mouth");
        _hair = Resources.LoadAll<Sprite>("Characters/Hair");
        _skins = Resources.LoadAll<Sprite>("Characters/Base");
        _clothes = Resources.LoadAll<Sprite>("Characters/Clothes");
        _nose = Resources.LoadAll<Sprite>("Characters/Nose");
        _isLoaded = true;
    }

    private static void printCounts()
    {
        Debug.Log("# of bases (skin) imported: " + _skins.Length);
        Debug.Log("# of skin-colors imported: " + SkinColors.Length);

        Debug.Log("# of eyes imported: " + _eyes.Length);
        Debug.Log("# of mouthes imported: " + _mouthes.Length);
        Debug.Log("# of hair imported: " + _hair.Length);
        Debug.Log("# of hair-colors imported: " + HairColors.Length);
        Debug.Log("# of clothes imported: " + _clothes.Length);
        Debug.Log("# of clothes-colors imported: " + ClothesColors.Length);
        Debug.Log("# of noses imported: " + _nose.Length);
    }
}
