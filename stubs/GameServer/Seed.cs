// Stand-in for the game server's master data: loads stubs/GameServer/data/ (game.json, i18n/*.json,
// the drama folders) and builds each chapter's assets and the encrypted manifests from it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Xml.Linq;

namespace GameServer
{
	internal class Seed
	{
		public Stock user, login_bonus, chapter_bonus;
		public string store_url;
		public List<Language> languages;
		public List<Recommend> recommend;
		public JsonElement groups, ads, shop, exchange, local_products;
		public List<Drama> dramas;

		public byte[] Blank;
		public Dictionary<string, Asset> Assets = new Dictionary<string, Asset>();
		public Dictionary<string, Manifest> Manifests = new Dictionary<string, Manifest>();

		public static Seed Load(string dir, string masterKey)
		{
			var options = new JsonSerializerOptions { IncludeFields = true, ReadCommentHandling = JsonCommentHandling.Skip };
			var seed = JsonSerializer.Deserialize<Seed>(File.ReadAllText(Path.Combine(dir, "game.json")), options);
			seed.Blank = File.ReadAllBytes(Path.Combine(dir, "blank.png"));
			foreach (var l in seed.languages)
			{
				var bytes = File.ReadAllBytes(Path.Combine(dir, "i18n", l.iso + ".json"));
				l.Version = Md5(bytes).Substring(0, 8);
				l.Texts = JsonSerializer.Deserialize<Dictionary<string, string>>(bytes, options);
			}
			foreach (var d in seed.dramas)
				seed.Build(d, Path.Combine(dir, d.dir), masterKey);
			return seed;
		}

		// Chapter assets: its script, its canvas and every path the canvas names (missing art = blank PNG).
		void Build(Drama d, string dir, string masterKey)
		{
			foreach (var c in d.episodes.SelectMany(e => e.chapters))
			{
				var canvas = XDocument.Parse(File.ReadAllText(Path.Combine(dir, c.canvas)));
				var paths = new[] { c.script, c.canvas }.Concat(canvas.Descendants().Attributes("path").Select(a => a.Value)).Distinct();
				c.Assets = paths.Select(p => AddAsset(dir, p)).ToList();
			}
			var xml = new XElement("QuavoToManifest",
				new XElement("PackageName", d.package_name),
				new XElement("Engine", new XElement("Version", 1)),
				new XElement("Resolution", new XElement("width", d.width), new XElement("height", d.height)),
				new XElement("Episodes", d.episodes.Select((e, i) => new XElement("EpisodeManifest",
					new XElement("EpisodeId", i + 1),
					new XElement("Chapters", e.chapters.Select((c, j) => new XElement("ChapterManifest",
						new XElement("ChapterId", j + 1), new XElement("Name", c.name),
						new XElement("Canvas", c.canvas), new XElement("Path", c.script),
						new XElement("Assets", c.Assets.Select(a => new XElement("AssetManifest",
							new XElement("Path", a.Path), new XElement("Hash", a.Hash))))))))))).ToString();
			// One manifest per serial up to the drama's; older serials are the "archived" ones (020007).
			for (int serial = 1; serial <= d.serial; serial++)
			{
				var m = new Manifest { Hash = Md5(Encoding.UTF8.GetBytes(d.package_name + "/" + serial + "/" + xml)) };
				m.Key = Md5(Encoding.UTF8.GetBytes("key/" + m.Hash)).Substring(0, 16);
				m.Bytes = Encrypt(Encoding.UTF8.GetBytes(xml), masterKey, m.Key);
				Manifests[m.Hash] = m;
				d.Manifests[serial] = m;
			}
		}

		Asset AddAsset(string dir, string path)
		{
			var file = Path.Combine(dir, path);
			var bytes = File.Exists(file) ? File.ReadAllBytes(file) : path.EndsWith(".png") ? Blank : throw new FileNotFoundException("asset not found", file);
			var a = new Asset { Path = path, Bytes = bytes, Hash = Md5(Encoding.UTF8.GetBytes(path + "\n").Concat(bytes).ToArray()) };
			Assets[a.Hash] = a;
			return a;
		}

		// AES-256-CBC, PKCS7; key = SHA-256(UTF-8(masterKey + fileKey)); the file is IV (16 bytes) + ciphertext.
		static byte[] Encrypt(byte[] plain, string masterKey, string fileKey)
		{
			using var aes = Aes.Create();
			aes.Key = SHA256.HashData(Encoding.UTF8.GetBytes(masterKey + fileKey));
			aes.GenerateIV();
			return aes.IV.Concat(aes.EncryptCbc(plain, aes.IV, PaddingMode.PKCS7)).ToArray();
		}

		public static string Md5(byte[] bytes)
		{
			return Convert.ToHexString(MD5.HashData(bytes)).ToLowerInvariant();
		}
	}

	internal class Stock { public int point, ticket, ruby, ticket_max; }

	internal class Language { public int id; public string title, iso, Version; public Dictionary<string, string> Texts; }

	internal class Recommend { public string title; public int drama_id; }

	internal class Drama
	{
		public int drama_id, serial, drama_type_id, width, height;
		public string version, title, package_name, dir, comment, desc;
		public List<Episode> episodes;
		public Dictionary<int, Manifest> Manifests = new Dictionary<int, Manifest>();
	}

	internal class Episode
	{
		public int episode_id, episode_type, chapter_num;
		public string key, title, desc;
		public List<Chapter> chapters;
	}

	// wait: seconds after the end of the previous chapter before this one opens; ruby: read-ahead cost meanwhile.
	internal class Chapter
	{
		public string name, script, canvas;
		public int wait, ruby;
		public List<Asset> Assets;
	}

	internal class Asset { public string Path, Hash; public byte[] Bytes; }

	internal class Manifest { public string Hash, Key; public byte[] Bytes; }
}
