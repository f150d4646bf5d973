// Stand-in for the Unity engine's rendering types (Camera, renderers, sprites, textures, materials, particles, text mesh): plain working form, nothing is drawn; not Unity's code.
using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public float fieldOfView { get; set; } = 60f;

        /// <summary>The enabled Camera on the first active object tagged "MainCamera", or null.</summary>
        public static Camera main
        {
            get
            {
                foreach (GameObject go in GameObject.All)
                {
                    if (go != null && go.activeInHierarchy && go.tag == "MainCamera")
                    {
                        Camera cam = go.GetComponent<Camera>();
                        if (cam != null && cam.enabled)
                        {
                            return cam;
                        }
                    }
                }
                return null;
            }
        }

        /// <summary>Screen pixels (z = distance in front of the camera) to world space.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            return transform.position + transform.rotation * LocalPoint(position.x, position.y, position.z);
        }

        /// <summary>
        /// The ray starts at the camera's position, or on its depth-0 plane when orthographic.
        /// Unity starts the ray on the near clip plane.
        /// </summary>
        public Ray ScreenPointToRay(Vector3 position)
        {
            Vector3 forward = transform.rotation * new Vector3(0f, 0f, 1f);
            if (orthographic)
            {
                return new Ray(ScreenToWorldPoint(new Vector3(position.x, position.y, 0f)), forward);
            }
            Vector3 dir = transform.rotation * LocalPoint(position.x, position.y, 1f);
            return new Ray(transform.position, dir.normalized);
        }

        // Point in the camera's own axes for a screen pixel at the given depth.
        Vector3 LocalPoint(float sx, float sy, float depth)
        {
            float halfW = Screen.width / 2f;
            float halfH = Screen.height / 2f;
            float halfHeight = orthographic
                ? orthographicSize
                : depth * (float)Math.Tan(fieldOfView * Math.PI / 360.0);
            return new Vector3((sx - halfW) / halfH * halfHeight, (sy - halfH) / halfH * halfHeight, depth);
        }
    }

    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        public int sortingOrder { get; set; }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = new Color(1f, 1f, 1f, 1f);
    }

    /// <summary>A sprite with no pixels of its own; tests make blank ones with new Sprite().</summary>
    public class Sprite : Object
    {
        public Sprite()
        {
        }

        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return Create(texture, rect, pivot, 100f);
        }

        /// <summary>
        /// pivot and pixelsPerUnit are taken but not kept, whereas Unity's sprite stores both.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            Sprite s = new Sprite();
            s.texture = texture;
            s.rect = rect;
            return s;
        }
    }

    public class Texture : Object
    {
        internal int w;
        internal int h;

        public int width { get { return w; } }
        public int height { get { return h; } }
    }

    public enum TextureFormat
    {
        RGB24 = 3,
        RGBA32 = 4
    }

    /// <summary>Size and format only: pixels are blank (nothing is rendered to read back).</summary>
    public class Texture2D : Texture
    {
        internal TextureFormat format;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true)
        {
        }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            w = width;
            h = height;
            format = textureFormat;
        }

        /// <summary>
        /// Does nothing, so the texture stays blank; Unity copies the active render target's pixels
        /// into it.
        /// </summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
        }

        /// <summary>
        /// Does nothing here; Unity uploads pending pixel changes to the GPU.
        /// </summary>
        public void Apply()
        {
        }

        /// <summary>A texture sized from PNG or JPEG bytes; other bytes give Unity's 8x8 error texture.</summary>
        internal static Texture2D FromImageBytes(byte[] data)
        {
            int width, height;
            if (!ImageConversion.ReadSize(data, out width, out height))
            {
                width = 8;
                height = 8;
            }
            return new Texture2D(width, height);
        }
    }

    public static class ImageConversion
    {
        /// <summary>A real PNG of the texture's size with blank (zero) pixels.</summary>
        public static byte[] EncodeToPNG(this Texture2D tex)
        {
            bool rgb = tex.format == TextureFormat.RGB24;
            int bpp = rgb ? 3 : 4;
            int w = Math.Max(1, tex.width);
            int h = Math.Max(1, tex.height);
            MemoryStream png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
            byte[] ihdr = new byte[13];
            WriteInt(ihdr, 0, w);
            WriteInt(ihdr, 4, h);
            ihdr[8] = 8;
            ihdr[9] = (byte)(rgb ? 2 : 6);
            WriteChunk(png, "IHDR", ihdr);
            MemoryStream packed = new MemoryStream();
            using (ZLibStream z = new ZLibStream(packed, CompressionLevel.Fastest, true))
            {
                byte[] row = new byte[1 + w * bpp];
                // Each row is a zero filter byte followed by zero samples, so the image is black,
                // and fully transparent for RGBA, whatever came before; Unity encodes the
                // texture's actual pixels.
                for (int y = 0; y < h; y++)
                {
                    z.Write(row, 0, row.Length);
                }
            }
            WriteChunk(png, "IDAT", packed.ToArray());
            WriteChunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        internal static bool ReadSize(byte[] d, out int width, out int height)
        {
            width = 0;
            height = 0;
            if (d == null)
            {
                return false;
            }
            if (d.Length >= 24 && d[0] == 137 && d[1] == 80 && d[2] == 78 && d[3] == 71)
            {
                width = ReadInt(d, 16);
                height = ReadInt(d, 20);
                return true;
            }
            if (d.Length >= 4 && d[0] == 0xFF && d[1] == 0xD8)
            {
                int i = 2;
                while (i + 9 < d.Length && d[i] == 0xFF)
                {
                    int marker = d[i + 1];
                    int len = (d[i + 2] << 8) | d[i + 3];
                    if (marker >= 0xC0 && marker <= 0xC3)
                    {
                        height = (d[i + 5] << 8) | d[i + 6];
                        width = (d[i + 7] << 8) | d[i + 8];
                        return true;
                    }
                    i += 2 + len;
                }
            }
            return false;
        }

        static int ReadInt(byte[] d, int at)
        {
            return (d[at] << 24) | (d[at + 1] << 16) | (d[at + 2] << 8) | d[at + 3];
        }

        static void WriteInt(byte[] d, int at, int v)
        {
            d[at] = (byte)(v >> 24);
            d[at + 1] = (byte)(v >> 16);
            d[at + 2] = (byte)(v >> 8);
            d[at + 3] = (byte)v;
        }

        static void WriteChunk(Stream s, string type, byte[] data)
        {
            byte[] head = new byte[8];
            WriteInt(head, 0, data.Length);
            Encoding.ASCII.GetBytes(type, 0, 4, head, 4);
            s.Write(head, 0, 8);
            s.Write(data, 0, data.Length);
            uint crc = 0xFFFFFFFF;
            crc = Crc(crc, head, 4, 4);
            crc = Crc(crc, data, 0, data.Length);
            byte[] tail = new byte[4];
            WriteInt(tail, 0, (int)(crc ^ 0xFFFFFFFF));
            s.Write(tail, 0, 4);
        }

        static uint Crc(uint crc, byte[] data, int start, int count)
        {
            for (int i = start; i < start + count; i++)
            {
                crc ^= data[i];
                for (int k = 0; k < 8; k++)
                {
                    crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
                }
            }
            return crc;
        }
    }

    /// <summary>A blank material; tests make them with new Material().</summary>
    public class Material : Object
    {
        /// <summary>
        /// Unity's Material has no parameterless constructor; it needs a shader or another material
        /// to copy.
        /// </summary>
        public Material()
        {
        }
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }

        /// <summary>
        /// Only sets the flag, and nothing is emitted. Unity's Play also starts child systems by
        /// default, and a non-looping system stops by itself once it finishes.
        /// </summary>
        public void Play()
        {
            isPlaying = true;
        }

        public void Stop()
        {
            isPlaying = false;
        }
    }

    public class TextMesh : Component
    {
        public string text { get; set; } = "";
    }
}
