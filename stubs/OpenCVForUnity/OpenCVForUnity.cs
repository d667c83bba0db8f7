// Stand-in for OpenCV for Unity (OpenCVForUnity): a Mat of 8-bit channels and the texture copy
// the scripts call. Not OpenCV.
using UnityEngine;

namespace OpenCVForUnity
{
    public static class CvType { public const int CV_8UC3 = 16; public const int CV_8UC4 = 24; }

    public class Mat
    {
        public readonly int rows, cols, channels;
        // Top row first, as OpenCV keeps it.
        public readonly byte[] data;
        public Mat(int rows, int cols, int type)
        {
            this.rows = rows; this.cols = cols; channels = type == CvType.CV_8UC4 ? 4 : 3;
            data = new byte[rows * cols * channels];
        }
        public byte Gray(int row, int col)
        {
            int o = (row * cols + col) * channels;
            return (byte)((data[o] * 299 + data[o + 1] * 587 + data[o + 2] * 114) / 1000);
        }
        // The native memory OpenCV would free; here the array is left to the garbage collector.
        public void Dispose() { }
    }

    public static class Utils
    {
        public static void texture2DToMat(Texture2D tex, Mat mat)
        {
            var px = tex.GetPixels32();
            for (int r = 0; r < mat.rows && r < tex.height; r++)
                for (int c = 0; c < mat.cols && c < tex.width; c++)
                {
                    var p = px[(tex.height - 1 - r) * tex.width + c];
                    int o = (r * mat.cols + c) * mat.channels;
                    mat.data[o] = p.r; mat.data[o + 1] = p.g; mat.data[o + 2] = p.b;
                    if (mat.channels == 4) mat.data[o + 3] = p.a;
                }
        }
    }
}
