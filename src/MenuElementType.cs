/*
 * Lists the kinds of menu element, with NONE meaning no kind.
 */
namespace ElementalGame
{
    public enum MenuElementType
    {
        BUTTON,
        OPTION,
        VALUE,
        LABEL,
        IMAGE_SCROLL,
        IMAGE_DISPLAY,
        NONE
    }
}
