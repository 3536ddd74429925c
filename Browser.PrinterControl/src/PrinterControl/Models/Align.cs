/*
 * Horizontal alignment choices for printed content: left, right or center.
 */
namespace Browser.PrinterControl.Models
{
    public enum Align
    {
        Left,
        Right,
        Center
    }
}
