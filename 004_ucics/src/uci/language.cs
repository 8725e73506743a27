/*
 * Defines a two-value Language enum: English (0) and Chinese (1).
 */
namespace uci
{
    public enum Language
    {
        English,
        Chinese,
    };
}
