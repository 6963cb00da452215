// Stand-in of the game's REST server (not rebuilt): loads the catalogue data files beside the program
// (questions, level test, shop, trophies, championship, academy) and makes the blank media it serves.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using System.Text;
using System.Text.Json;

namespace GameServer
{
	/// <summary>The catalogue that only a server holds, read once from Data/*.json.</summary>
	public sealed class Catalogue
	{
		static readonly JsonDocumentOptions Options = new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true };

		public JsonElement Settings, Questions, LevelTest, Shop, Trophies, Championship, Academy;

		public static Catalogue Load()
		{
			Catalogue c = new Catalogue();
			c.Settings = Read("settings.json");
			c.Questions = Read("questions.json");
			c.LevelTest = Read("level_test.json");
			c.Shop = Read("shop.json");
			c.Trophies = Read("trophies.json");
			c.Championship = Read("championship.json");
			c.Academy = Read("academy.json");
			return c;
		}

		/// <summary>Data/&lt;name&gt; beside the program (or the assembly), else the copy embedded in the assembly.</summary>
		static JsonElement Read(string name)
		{
			Assembly asm = typeof(Catalogue).Assembly;
			foreach (string dir in new[] { AppContext.BaseDirectory, Path.GetDirectoryName(asm.Location) ?? "" })
			{
				string path = Path.Combine(dir, "Data", name);
				if (dir != "" && File.Exists(path)) return JsonDocument.Parse(File.ReadAllText(path), Options).RootElement.Clone();
			}
			foreach (string res in asm.GetManifestResourceNames())
			{
				if (res.EndsWith(name, StringComparison.OrdinalIgnoreCase))
				{
					using Stream s = asm.GetManifestResourceStream(res);
					using StreamReader r = new StreamReader(s);
					return JsonDocument.Parse(r.ReadToEnd(), Options).RootElement.Clone();
				}
			}
			throw new FileNotFoundException("Game server stand-in data file not found: Data/" + name);
		}
	}

	/// <summary>Tiny generated media: a blank picture and a silent clip.</summary>
	public static class Media
	{
		static byte[] png, wav;

		/// <summary>A 16x16 white PNG (larger than the 8x8 placeholder the game treats as no picture).</summary>
		public static byte[] BlankPng()
		{
			if (png != null) return png;
			const int w = 16, h = 16;
			MemoryStream raw = new MemoryStream();
			for (int y = 0; y < h; y++) { raw.WriteByte(0); for (int x = 0; x < w * 3; x++) raw.WriteByte(255); }
			MemoryStream z = new MemoryStream();
			using (ZLibStream zs = new ZLibStream(z, CompressionLevel.Optimal, true)) { raw.Position = 0; raw.CopyTo(zs); }
			MemoryStream o = new MemoryStream();
			o.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
			byte[] ihdr = new byte[13];
			BE(ihdr, 0, w); BE(ihdr, 4, h); ihdr[8] = 8; ihdr[9] = 2; // 8-bit RGB
			Chunk(o, "IHDR", ihdr);
			Chunk(o, "IDAT", z.ToArray());
			Chunk(o, "IEND", new byte[0]);
			return png = o.ToArray();
		}

		/// <summary>Half a second of silence, 8 kHz 8-bit mono WAV.</summary>
		public static byte[] SilentWav()
		{
			if (wav != null) return wav;
			const int samples = 4000;
			MemoryStream o = new MemoryStream();
			BinaryWriter b = new BinaryWriter(o);
			b.Write(Encoding.ASCII.GetBytes("RIFF")); b.Write(36 + samples); b.Write(Encoding.ASCII.GetBytes("WAVE"));
			b.Write(Encoding.ASCII.GetBytes("fmt ")); b.Write(16); b.Write((short)1); b.Write((short)1);
			b.Write(8000); b.Write(8000); b.Write((short)1); b.Write((short)8);
			b.Write(Encoding.ASCII.GetBytes("data")); b.Write(samples);
			for (int i = 0; i < samples; i++) b.Write((byte)128);
			b.Flush();
			return wav = o.ToArray();
		}

		static void BE(byte[] a, int at, uint v) { a[at] = (byte)(v >> 24); a[at + 1] = (byte)(v >> 16); a[at + 2] = (byte)(v >> 8); a[at + 3] = (byte)v; }
		static void BE(byte[] a, int at, int v) { BE(a, at, (uint)v); }

		static void Chunk(Stream o, string type, byte[] data)
		{
			byte[] len = new byte[4]; BE(len, 0, data.Length); o.Write(len);
			byte[] td = new byte[4 + data.Length];
			Encoding.ASCII.GetBytes(type).CopyTo(td, 0); data.CopyTo(td, 4);
			o.Write(td);
			byte[] crc = new byte[4]; BE(crc, 0, Crc(td)); o.Write(crc);
		}

		static uint Crc(byte[] data)
		{
			uint c = 0xFFFFFFFF;
			foreach (byte d in data)
			{
				c ^= d;
				for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
			}
			return c ^ 0xFFFFFFFF;
		}
	}
}
