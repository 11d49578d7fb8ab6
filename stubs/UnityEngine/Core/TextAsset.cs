// Stand-in for UnityEngine's TextAsset: a text file's text and bytes (headless; see README).
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        byte[] data = new byte[0];

        public TextAsset() {}
        public TextAsset(string text) { data = Encoding.UTF8.GetBytes(text ?? ""); }
        internal TextAsset(byte[] bytes) { data = bytes; }

        public byte[] bytes { get { return data; } }

        public string text {
            get {
                bool bom = data.Length >= 3 && data[0] == 0xEF && data[1] == 0xBB && data[2] == 0xBF;
                return bom ? Encoding.UTF8.GetString(data, 3, data.Length - 3) : Encoding.UTF8.GetString(data);
            }
        }

        public override string ToString() { return text; }
    }
}
