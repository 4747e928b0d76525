// XNA 3.1 stand-in: Color.TransparentBlack and Color.TransparentWhite, which MonoGame lacks,
// as static extension members (C# 14). Like XNA 3.1's, they are not premultiplied.
namespace Microsoft.Xna.Framework
{
    public static class ColorXna31
    {
        extension(Color)
        {
            public static Color TransparentBlack { get { return new Color(0, 0, 0, 0); } }
            public static Color TransparentWhite { get { return new Color(255, 255, 255, 0); } }
        }
    }
}
