// Stand-in for the character recognizer (charRecoFunc_NS): compares a picture with reference
// pictures loaded from the folder named by the setting APP_CHARREF; a reference's label is its
// file name without extension (a character and an index, e.g. 永1). Not the recognizer.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using OpenCVForUnity;
using UnityEngine;

namespace charRecoFunc_NS
{
    public class charRecoFunc : MonoBehaviour
    {
        const int Size = 32;
        List<(string label, float[] pixels)> refs = new List<(string, float[])>();

        public void getData()
        {
            refs.Clear();
            var dir = Environment.GetEnvironmentVariable("APP_CHARREF") ?? "charref";
            if (!Directory.Exists(dir)) { Debug.Log("charRecoFunc: no reference folder " + dir); return; }
            foreach (var file in Directory.GetFiles(dir, "*.png").OrderBy(f => f, StringComparer.Ordinal))
            {
                var tex = new Texture2D(2, 2);
                if (!tex.LoadImage(File.ReadAllBytes(file))) continue;
                var mat = new Mat(tex.height, tex.width, CvType.CV_8UC3);
                Utils.texture2DToMat(tex, mat);
                refs.Add((Path.GetFileNameWithoutExtension(file), Normalise(mat)));
            }
            Debug.Log("charRecoFunc: " + refs.Count + " references");
        }

        public void clearData() { refs.Clear(); }

        /// <summary>Fills labels and scores (1 = same picture), best first.</summary>
        public void findMatch(Mat img, ref List<string> labels, ref List<float> scores)
        {
            var pic = Normalise(img);
            var ranked = refs.Select(r => (r.label, score: 1f - r.pixels.Zip(pic, (a, b) => Math.Abs(a - b)).Sum() / pic.Length))
                .OrderByDescending(r => r.score).ToList();
            labels = ranked.Select(r => r.label).ToList();
            scores = ranked.Select(r => r.score).ToList();
        }

        // Gray levels at Size x Size, stretched to 0..1 so lighting and size don't count.
        static float[] Normalise(Mat m)
        {
            var v = new float[Size * Size];
            for (int y = 0; y < Size; y++)
                for (int x = 0; x < Size; x++)
                    v[y * Size + x] = m.rows == 0 || m.cols == 0 ? 0 : m.Gray(y * m.rows / Size, x * m.cols / Size);
            float lo = v.Min(), hi = v.Max();
            for (int i = 0; i < v.Length; i++) v[i] = hi > lo ? (v[i] - lo) / (hi - lo) : 0;
            return v;
        }
    }
}
