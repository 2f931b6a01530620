// Stand-in for Unity's UnityEngine.Texture2D: a size without pixels; PNG in and out is only the header.
namespace UnityEngine
{
    public class Texture2D : Texture
    {
        // A valid 1x1 transparent PNG.
        private static readonly byte[] BlankPng =
        {
            137, 80, 78, 71, 13, 10, 26, 10, 0, 0, 0, 13, 73, 72, 68, 82, 0, 0, 0, 1, 0, 0, 0, 1, 8, 6, 0, 0, 0, 31,
            21, 196, 137, 0, 0, 0, 11, 73, 68, 65, 84, 120, 156, 99, 96, 0, 2, 0, 0, 5, 0, 1, 122, 94, 171, 63, 0, 0,
            0, 0, 73, 69, 78, 68, 174, 66, 96, 130
        };

        private Texture2D()
        {
        }

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        public byte[] EncodeToPNG()
        {
            return (byte[])BlankPng.Clone();
        }

        // Takes the size from a PNG header; anything else is refused, as Unity does for unknown data.
        public bool LoadImage(byte[] data)
        {
            if (data == null || data.Length < 24 || data[0] != 137 || data[1] != 80 || data[2] != 78 || data[3] != 71)
            {
                return false;
            }
            width = data[16] << 24 | data[17] << 16 | data[18] << 8 | data[19];
            height = data[20] << 24 | data[21] << 16 | data[22] << 8 | data[23];
            return true;
        }
    }
}
