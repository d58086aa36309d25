/*
 * Maps the six cube colours to names, display colours and resource-style paths for cubes, turrets
 * and bullets. Names convert both ways, and the path builders join those names with numeric
 * suffixes.
 */
using UnityEngine;

public class CubeSetting
{
    public static readonly float BASE_SPEED_TIME = 10;

    public enum ColorType
    {
        yellow, red, green, blue, orange, purple,
    }
    public enum FightType
    {
        cube, turret
    }
        
    /// <summary>
    /// An enum value outside the six named members yields "failed".
    /// </summary>
    public static string StringFromColorType(ColorType colorType)
    {
        switch (colorType) {
        case ColorType.yellow:
            return "yellow";
        case ColorType.red:
            return "red";
        case ColorType.green:
            return "green";
        case ColorType.blue:
            return "blue";
        case ColorType.orange:
            return "orange";
        case ColorType.purple:
            return "purple";
        }
        return "failed";
    }
    
    public static ColorType ColorTypeFromString(string colorString)
    {
        // Matching is exact and case-sensitive; any unknown string, including "Red", falls back to
        // yellow.
        switch (colorString) {
        case "yellow":
            return ColorType.yellow;
        case "red":
            return ColorType.red;
        case "green":
            return ColorType.green;
        case "blue":
            return ColorType.blue;
        case "orange":
            return ColorType.orange;
        case "purple":
            return ColorType.purple;
        }
        return ColorType.yellow;
    }

    public static Color ColorFromColorType(ColorType colorType)
    {
        switch (colorType) {
        case ColorType.yellow:
            // Channels are given on a 0–255 scale and passed to DLUtils.RGBTOUnityColor.
            return DLUtils.RGBTOUnityColor(255f, 186f, 19f);
        case ColorType.red:
            return DLUtils.RGBTOUnityColor(242f, 68f, 122f);
        case ColorType.green:
            return DLUtils.RGBTOUnityColor(128f, 225f, 29f);
        case ColorType.blue:
            return DLUtils.RGBTOUnityColor(23f, 150f, 230f);
        case ColorType.orange:
            return DLUtils.RGBTOUnityColor(248f, 137f, 18f);
        case ColorType.purple:
            return DLUtils.RGBTOUnityColor(218f, 19f, 247f);
        }
        // Reached only for values outside the six named members.
        return Color.white;
    }

    public static string CubePath(ColorType colorType)
    {
        return "cubes/cube_" + StringFromColorType(colorType);
    }
    
    public static string TurretPath(ColorType colorType, int secondaryType, int starLevel)
    {
        // For example, red with secondary type 2 and star level 3 gives "turrets/turret_red_2_3";
        // BulletPath follows the same pattern under "bullets/bullet_".
        return "turrets/turret_" + StringFromColorType(colorType) + "_" + secondaryType + "_" + starLevel;
    }

    public static string BulletPath(ColorType colorType, int secondaryType, int starLevel)
    {
        return "bullets/bullet_" + StringFromColorType(colorType) + "_" + secondaryType + "_" + starLevel;
    }
}
