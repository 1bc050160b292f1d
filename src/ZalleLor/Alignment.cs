/*
 * Names three alignments: left, center and right.
 */
namespace ZalleLor
{
    public enum Alignment
    {
        Left,
        Center,
        Right
    }
}
