/*
 * Holds a cursor's colour as an int, its width, name and comment, with orientation as a plain
 * bool.
 */
namespace TwinCAT.Scope2.Communications
{
    public interface IScopeCursorStyle
	{
        int ColorValue { get; set; }
        int Width { get; set; }
        bool Orientation { get; set; }
        string Name { get; set; }
        string Comment { get; set; }
    }
}
