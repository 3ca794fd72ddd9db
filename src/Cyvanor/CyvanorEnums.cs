/*
 * Declares the Cyvanor value sets as plain enums with no explicit values, so each member's int
 * value is its position counting from zero, and reordering or inserting members shifts every later
 * value.
 */
namespace Cyvanor
{
    /// <summary>
    /// MORE_RIGHT is 0 and so is default(AnchorType); CENTER is 4.
    /// </summary>
    public enum AnchorType
    {
        MORE_RIGHT,
        RIGHT,
        LEFT,
        MORE_LEFT,
        CENTER,
        MORE_TOP,
        TOP,
        BOTTOM,
        MORE_BOTTOM,
    }

    public enum ClosureSizeType
    {
        NONE,
        BLOCK,
        PIECE,
    }

    public enum ClosureStepType
    {
        START_END,
        START,
        END,
    }

    public enum DeviceEffectType
    {
        NONE,
        VIBRATION,
    }

    public enum DirectionType
    {
        DEFAULT,
        HORIZONTAL,
        VERTICAL,
    }

    /// <summary>
    /// NONE comes last here and so equals 10, unlike the other enums that start with NONE;
    /// default(FarType) is BACKGROUND.
    /// </summary>
    public enum FarType
    {
        BACKGROUND,
        FAR_BACK,
        BACK,
        BASE_R,
        BASE_C,
        BASE_L,
        FRONT,
        NEAR_FRONT,
        PARTICLES,
        TEMPORARY,
        NONE,
    }

    public enum ImageEffectType
    {
        NONE,
        FLASH,
        SHUTTER_IN,
        SHUTTER_OUT,
        FADE_IN,
        FADE_OUT,
        DISSOLVE,
        TWIRL,
        NOISE,
        SEPIA,
        GRAY,
    }

    public enum ParticleType
    {
        NONE,
        DROP,
        SMOKE,
        RAIN,
        FIRE,
        SPARK,
        FOG,
    }

    public enum SoundEffectType
    {
        NONE,
        FADE_IN,
        FADE_OUT,
    }

    public enum SwitchType
    {
        DEFAULT,
        END,
    }

    public enum TextEffectType
    {
        NONE,
        BIG,
        VIBRATION,
    }

    public enum TinyFarType
    {
        BACK,
        FRONT,
    }
}
