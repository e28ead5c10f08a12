/*
 * Two enums whose values name saturation modes and edition levels.
 */
namespace VoiceLab
{
    public enum SaturationMode { Sans, Normal, Sale, Mort }

    public enum EditionLevel { Gratuite, Standard, Pro }
}
