using System;
using System.IO;
using System.Linq;
using QuavoTo;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// J21 editor preview: the story editor's calls (EditorInteractManager -> GameManager.StartWithScript /
// StartWithManifest) run in-process on the boot scene's managers and GameScene, with no server and no sign-in.
public class EditorPreviewTests
{
	const string Canvas = "<canvas w=\"1080\" h=\"1920\"><layer name=\"bg\" camera=\"background\"/><layer name=\"chara\"/>"
		+ "<image name=\"cafe\" layer=\"bg\" path=\"{0}\"/><image name=\"street\" layer=\"bg\" path=\"{1}\" visible=\"false\"/>"
		+ "<variants name=\"Mina\" layer=\"chara\" default=\"normal\"><image name=\"normal\" path=\"{2}\"/><image name=\"smile\" path=\"{3}\"/></variants></canvas>";
	const string Script = "show(street)\n() Out in the street.\n@Mina show(smile)\n(Mina) Hello, [name].\n() The end.\n";

	// The managers (boot view) and GameScene, as an editor build holds them: no LoginScene, so nothing signs in.
	internal static string Boot()
	{
		var dir = SaveTests.UseFolder();
		foreach (var name in new[] { "Boot", "GameScene" })
		{
			var scene = name;
			SceneManager.RegisterScene(scene, () => UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Scenes/" + scene)).name = scene == "Boot" ? "Managers" : "Canvas");
		}
		SceneManager.LoadScene("Boot");
		Host.RunUntilIdle();
		return dir;
	}

	// Scene load, fade out and in (1 s), then the first line: more than one idle check may see, so run 2 s first.
	static string Settle()
	{
		Host.Wait(2);
		Host.RunUntilIdle();
		return Player.Screen();
	}

	static void AssertEnded(string screen)
	{
		Assert.False(EditorInteractManager.IsInEditorMode());
		Assert.Null(GameManager.Instance.ActiveThread);
		Assert.DoesNotContain("context", screen);
		Assert.DoesNotContain("Stage", screen);
	}

	[Fact]
	public void ScriptPlaysFromTheGivenCommand()
	{
		var dir = Boot();
		try
		{
			var art = new[] { "cafe", "street", "normal", "smile" }.Select(n => Path.Combine(dir, n + ".png")).ToArray();
			foreach (var a in art) File.WriteAllBytes(a, Png);
			var canvas = Path.Combine(dir, "canvas.xml");
			File.WriteAllText(canvas, string.Format(Canvas, art));

			EditorInteractManager.PreviewScript(Script, canvas, 4);
			var screen = Settle();
			Assert.Contains("GameTextUI(Clone)/SpeakerBox/speakerName: \"Mina", screen);
			Assert.Contains("GameTextUI(Clone)/textbg/context: \" Hello, <Player>.\"", screen);
			Assert.DoesNotContain("Out in the street", screen);
			// the commands before the start point set the scene: street shown, Mina smiling
			Assert.Contains("Stage/bg/street: [image street]", screen);
			Assert.Contains("Stage/chara/Mina/smile: [image smile]", screen);
			Assert.DoesNotContain("Mina/normal", screen);
			Assert.Equal(4, EditorInteractManager.CommandId);

			Player.Tap();
			Assert.Contains("context: \" The end.\"", Player.Screen());
			Assert.Equal(5, EditorInteractManager.CommandId);
			Player.Tap();
			AssertEnded(Player.Screen());
		}
		finally { EditorInteractManager.OnDramaFinish(); }
	}

	static byte[] Png { get { return File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "Resources", "Custom", "res", "splash.png")); } }

	static string Manifest(params string[] chapters)
	{
		return "<QuavoToManifest><PackageName>com.test.preview</PackageName><Engine><Version>1</Version></Engine><Episodes><EpisodeManifest><EpisodeId>7</EpisodeId><Chapters>" + string.Concat(chapters) + "</Chapters></EpisodeManifest></Episodes></QuavoToManifest>";
	}

	static string Chapter(int id, string canvas, string script, params string[] assets)
	{
		return "<ChapterManifest><ChapterId>" + id + "</ChapterId><Name>ch" + id + "</Name><Canvas>" + canvas + "</Canvas><Path>" + script + "</Path><Assets>"
			+ string.Concat(assets.Select(a => "<AssetManifest><Path>" + a + "</Path><Hash>" + FileUtil.GetHashString(a) + "</Hash></AssetManifest>")) + "</Assets></ChapterManifest>";
	}

	// A manifest's chapter reads its canvas (with an include) and script from the drama's asset cache, by hash.
	[Fact]
	public void ManifestChapterPlaysFromTheAssetCache()
	{
		var dir = Boot();
		try
		{
			var files = new (string path, string text)[] {
				("canvas/main.xml", "<canvas w=\"1080\" h=\"1920\"><include path=\"base.xml\"/><layer name=\"chara\"/><variants name=\"Mina\" layer=\"chara\" default=\"normal\">"
					+ "<image name=\"normal\" path=\"art/normal.png\"/><image name=\"smile\" path=\"art/smile.png\"/></variants></canvas>"),
				("canvas/base.xml", "<canvas><layer name=\"bg\" camera=\"background\"/><image name=\"street\" layer=\"bg\" path=\"art/street.png\" visible=\"false\"/></canvas>"),
				("scripts/one.txt", "() Wrong chapter.\n"), ("scripts/two.txt", Script) };
			var cache = Path.Combine(dir, "cache", "assets", "com.test.preview");
			Directory.CreateDirectory(cache);
			foreach (var f in files) File.WriteAllText(Path.Combine(cache, FileUtil.GetHashString(f.path)), f.text);
			foreach (var a in new[] { "art/street.png", "art/normal.png", "art/smile.png" }) File.WriteAllBytes(Path.Combine(cache, FileUtil.GetHashString(a)), Png);
			var manifest = Manifest(Chapter(1, "canvas/main.xml", "scripts/one.txt", "canvas/main.xml", "canvas/base.xml", "scripts/one.txt"),
				Chapter(2, "canvas/main.xml", "scripts/two.txt", "canvas/main.xml", "canvas/base.xml", "scripts/two.txt", "art/street.png", "art/normal.png", "art/smile.png"));

			EditorInteractManager.PreviewManifest(manifest, 1, 2, 4);
			var screen = Settle();
			Assert.Contains("context: \" Hello, <Player>.\"", screen);
			Assert.Contains("Stage/bg/street: [image street]", screen);
			Assert.Contains("Stage/chara/Mina/smile: [image smile]", screen);
			Assert.Equal("com.test.preview", GameManager.Instance.LoadedDramaData.PackageName);
			Player.Tap();
			Player.Tap();
			AssertEnded(Player.Screen());
		}
		finally { EditorInteractManager.OnDramaFinish(); }
	}

	// Nothing plays from a canvas that does not load, an empty script, broken manifest XML (it throws to the editor),
	// a chapter the manifest lacks, or a chapter whose script is not among its assets (one.txt must not stand in).
	[Fact]
	public void PreviewRefusesWhatItCannotPlay()
	{
		var dir = Boot();
		try
		{
			EditorInteractManager.PreviewScript(Script, Path.Combine(dir, "missing.xml"), 1);
			EditorInteractManager.PreviewScript("", null, 1);
			Assert.DoesNotContain("TapArea", Settle());

			Assert.ThrowsAny<InvalidOperationException>(() => EditorInteractManager.PreviewManifest("<QuavoToManifest><Episodes>", 1, 1, 1));
			var cache = Path.Combine(dir, "cache", "assets", "com.test.preview");
			Directory.CreateDirectory(cache);
			File.WriteAllText(Path.Combine(cache, FileUtil.GetHashString("scripts/one.txt")), "() Wrong chapter.\n");
			var manifest = Manifest(Chapter(1, "canvas/main.xml", "scripts/none.txt", "scripts/one.txt"));
			foreach (var chapter in new[] { 2, 1 })
			{
				EditorInteractManager.PreviewManifest(manifest, 1, chapter, 1);
				var screen = Settle();
				Assert.Contains("TapArea", screen);
				Assert.DoesNotContain("context", screen);
				Assert.Null(GameManager.Instance.ActiveThread);
			}
		}
		finally { EditorInteractManager.OnDramaFinish(); }
	}
}
