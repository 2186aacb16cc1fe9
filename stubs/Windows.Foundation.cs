// Stand-in for Windows.Foundation.Size of the Windows Phone 8 runtime.
namespace Windows.Foundation
{
    public struct Size
    {
        public Size(float width, float height)
        {
            Width = width;
            Height = height;
        }

        public float Width { get; }

        public float Height { get; }
    }
}
