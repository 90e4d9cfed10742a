// Stand-in for Unity's assets (UnityEngine): textures, materials, shaders, text, fonts, audio clips, sprites.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
	public enum TextureFormat { Alpha8 = 1, ARGB32 = 5, RGB24 = 3, RGBA32 = 4 }

	public enum TextureWrapMode { Repeat, Clamp }

	public class Texture : Object
	{
		public int width { get; set; }
		public int height { get; set; }
		public TextureWrapMode wrapMode { get; set; }
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

		/// <summary>
		/// format and mipmap are ignored and no pixels are kept; only the size is stored.
		/// </summary>
		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			this.width = width;
			this.height = height;
		}

		// Takes the size from a PNG header; other image data only has to be non-empty.
		public bool LoadImage(byte[] data)
		{
			if (data == null || data.Length == 0)
			{
				return false;
			}
			if (data.Length >= 24 && data[0] == 0x89 && data[1] == (byte)'P')
			{
				width = ReadInt(data, 16);
				height = ReadInt(data, 20);
			}
			return true;
		}

		/// <summary>
		/// Does nothing here, whereas Unity uploads the changed pixels to the GPU.
		/// </summary>
		public void Apply() { }

		// A valid blank (black) RGB PNG of the texture's size.
		public byte[] EncodeToPNG()
		{
			var png = new MemoryStream();
			png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, 0, 8);
			var ihdr = new byte[13];
			WriteInt(ihdr, 0, width);
			WriteInt(ihdr, 4, height);
			ihdr[8] = 8;
			ihdr[9] = 2;
			WriteChunk(png, "IHDR", ihdr);
			var raw = new byte[height * (1 + width * 3)];
			var z = new MemoryStream();
			z.WriteByte(0x78);
			z.WriteByte(0x9C);
			using (var d = new DeflateStream(z, CompressionMode.Compress, true))
			{
				d.Write(raw, 0, raw.Length);
			}
			uint a = 1, b = 0;
			foreach (byte x in raw)
			{
				a = (a + x) % 65521;
				b = (b + a) % 65521;
			}
			var adler = new byte[4];
			WriteInt(adler, 0, (int)((b << 16) | a));
			z.Write(adler, 0, 4);
			WriteChunk(png, "IDAT", z.ToArray());
			WriteChunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		static void WriteChunk(Stream s, string type, byte[] data)
		{
			var head = new byte[8];
			WriteInt(head, 0, data.Length);
			Encoding.ASCII.GetBytes(type, 0, 4, head, 4);
			s.Write(head, 0, 8);
			s.Write(data, 0, data.Length);
			var crc = new byte[4];
			WriteInt(crc, 0, (int)Crc32(data, Crc32(head, 0xFFFFFFFF, 4), 0) ^ -1);
			s.Write(crc, 0, 4);
		}

		static uint[] crcTable;

		// CRC-32 (PNG polynomial) from state crc over data[start..]; callers XOR the final value.
		internal static uint Crc32(byte[] data, uint crc, int start)
		{
			if (crcTable == null)
			{
				var t = new uint[256];
				for (uint n = 0; n < 256; n++)
				{
					uint c = n;
					for (int k = 0; k < 8; k++)
					{
						c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
					}
					t[n] = c;
				}
				crcTable = t;
			}
			for (int i = start; i < data.Length; i++)
			{
				crc = crcTable[(crc ^ data[i]) & 0xFF] ^ (crc >> 8);
			}
			return crc;
		}

		static int ReadInt(byte[] d, int i)
		{
			return (d[i] << 24) | (d[i + 1] << 16) | (d[i + 2] << 8) | d[i + 3];
		}

		static void WriteInt(byte[] d, int i, int v)
		{
			d[i] = (byte)(v >> 24);
			d[i + 1] = (byte)(v >> 16);
			d[i + 2] = (byte)(v >> 8);
			d[i + 3] = (byte)v;
		}
	}

	public class Shader : Object
	{
		/// <summary>
		/// Any name gives a new Shader with that name, whereas Unity returns null when no such
		/// shader exists.
		/// </summary>
		public static Shader Find(string name) // stand-in only
		{
			return new Shader { name = name };
		}
	}

	public class Material : Object
	{
		Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
		Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();
		Dictionary<string, float> floats = new Dictionary<string, float>();

		public Material() : this(Shader.Find("Standard")) { } // stand-in only

		public Material(Shader shader) // stand-in only
		{
			this.shader = shader;
			color = Color.white;
		}

		public Material(Material source) // stand-in only
		{
			name = source.name;
			shader = source.shader;
			color = source.color;
			textures = new Dictionary<string, Texture>(source.textures);
			offsets = new Dictionary<string, Vector2>(source.offsets);
			floats = new Dictionary<string, float>(source.floats);
		}

		public Shader shader { get; set; }
		public Color color { get; set; }

		public Texture mainTexture
		{
			get { return GetTexture("_MainTex"); }
			set { SetTexture("_MainTex", value); }
		}

		public Vector2 mainTextureOffset
		{
			get { return GetTextureOffset("_MainTex"); }
			set { SetTextureOffset("_MainTex", value); }
		}

		public void SetTexture(string name, Texture value) { textures[name] = value; }

		public Texture GetTexture(string name)
		{
			Texture t;
			return textures.TryGetValue(name, out t) ? t : null;
		}

		public void SetTextureOffset(string name, Vector2 value) { offsets[name] = value; }

		public Vector2 GetTextureOffset(string name) // stand-in only
		{
			Vector2 v;
			return offsets.TryGetValue(name, out v) ? v : Vector2.zero;
		}

		public void SetFloat(string name, float value) { floats[name] = value; }

		public float GetFloat(string name) // stand-in only
		{
			float f;
			return floats.TryGetValue(name, out f) ? f : 0f;
		}
	}

	public class TextAsset : Object
	{
		public TextAsset(string text) { this.text = text; } // stand-in only

		public string text { get; private set; }
		public byte[] bytes { get { return Encoding.UTF8.GetBytes(text); } }
	}

	public class Font : Object
	{
		public Font() { } // stand-in only
		public Font(string name) { this.name = name; } // stand-in only
	}

	public class Sprite : Object
	{
		public Texture2D texture { get; private set; } // stand-in only

		/// <summary>
		/// rect and pivot are ignored; the sprite keeps only the texture and its name.
		/// </summary>
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) // stand-in only
		{
			return new Sprite { texture = texture, name = texture != null ? texture.name : "" };
		}
	}

	public class AudioClip : Object
	{
		float[] data;

		public int samples { get; private set; }
		public int channels { get; private set; }
		public int frequency { get; private set; }
		public float length { get { return frequency > 0 ? (float)samples / frequency : 0f; } }

		/// <summary>
		/// stream is ignored, and sample data stays unallocated until SetData, so GetData reads
		/// zeros before that.
		/// </summary>
		public static AudioClip Create(string name, int samples, int channels, int frequency, bool stream) // stand-in only
		{
			return new AudioClip { name = name, samples = samples, channels = channels, frequency = frequency };
		}

		public bool GetData(float[] dest, int offsetSamples) // stand-in only
		{
			for (int i = 0; i < dest.Length; i++)
			{
				int j = offsetSamples * channels + i;
				dest[i] = data != null && j < data.Length ? data[j] : 0f;
			}
			return true;
		}

		public bool SetData(float[] src, int offsetSamples) // stand-in only
		{
			if (data == null)
			{
				data = new float[samples * channels];
			}
			Array.Copy(src, 0, data, offsetSamples * channels, Math.Min(src.Length, data.Length - offsetSamples * channels));
			return true;
		}
	}
}
