/*
 * Checks the script layer's variable store and its character import. Expressions.Assign applies
 * statements one by one, Compare evaluates conditions against the stored values, and ToJson and
 * FromJson carry the values over. LoadFromPlistHash builds a character from nested Hashtables
 * shaped like a plist.
 */
using System.Collections;
using OtomeBuilder;
using QuavoTo;
using Xunit;

public class ScriptDataTests
{
	[Fact]
	public void ExpressionsAssignCompareAndSave()
	{
		var e = new Expressions();
		// trust goes 0, 2, 3, then 2.5; "bad" has no operator, and it leaves the other values as
		// asserted.
		foreach (var s in new[] { "trust = 0", "trust = trust + 2", "trust += 1", "trust -= 0.5", "debt = -1", "route = 'cafe'", "name = \"Ann\" + ' B'", "bad" })
			e.Assign(s);
		// Values are kept as strings; quotes of either kind are stripped, and + joins strings.
		Assert.Equal(("2.5", "-1", "cafe", "Ann B"), (e.Variables["trust"], e.Variables["debt"], e.Variables["route"], e.Variables["name"]));
		// An unset name equals both 0 and '' but is false on its own, and null, empty or cut-off
		// expressions give false instead of throwing.
		foreach (var (expr, want) in new (string, bool)[] {
			("trust >= 2", true), ("trust == 2", false), ("trust != 2.5", false), ("trust < 3", true), ("trust > 3", false), ("trust <= 2.5", true),
			("debt < 0", true), ("route == 'cafe'", true), ("route != \"cafe\"", false), ("name == 'Ann B'", true), ("'b' > 'a'", true),
			("missing == 0", true), ("missing == ''", true), ("missing", false), ("route", true), ("1", true), ("0", false),
			("trust > 2 && route == 'park'", false), ("trust > 9 || route == 'cafe'", true), ("debt < 0 && trust > 2 || missing", true),
			(null, false), ("", false), ("trust >", false) })
			Assert.True(want == e.Compare(expr), expr);

		var copy = new Expressions();
		// The copy gets every variable of the original through JSON.
		copy.FromJson(e.ToJson());
		Assert.Equal(e.Variables, copy.Variables);
		// Loading replaces rather than merges, leaving only n, and the JSON number 3 still
		// compares equal to 3.
		copy.FromJson("{\"n\":3}");
		Assert.True(copy.Compare("n == 3") && copy.Variables.Count == 1);
	}

	[Fact]
	public void CharacterLoadsFromPlistHash()
	{
		var c = ImportCharacterMasterData.LoadFromPlistHash(new Hashtable {
			{ "characterId", 3 }, { "nickName", " Ann Lee " }, { "myself", true }, { "other", 1 },
			{ "characterImages", new ArrayList { new Hashtable { { "imagePath", "ann.png" }, { "expression", 1 }, { "style", 2 },
				{ "x", 1.5f }, { "y", 2f }, { "scale", 0.5f }, { "layer", 4 } } } },
			{ "expressions", new Hashtable { { "1", "smile" } } },
			{ "styles", new Hashtable { { "2", "coat" } } },
			{ "positions", new Hashtable { { "2", new Hashtable { { "x", 10f }, { "y", 5f }, { "scale", 0.9f }, { "x-pt", 11f }, { "y-pt", 6f },
				{ "scale-pt", 0.8f }, { "name", "left" } } } } } });
		// The nickname " Ann Lee " gives the key "Ann_Lee": trimmed, with the inner space turned
		// into an underscore.
		Assert.Equal((3, "Ann_Lee", true), (c.Id, c.GetCharacterKey(), c.IsMySelf));
		var img = Assert.Single(c.ImageList);
		Assert.Equal(("ann.png", 1, 2, 1.5f, 2f, 0.5f, 4), (img.image, img.expression_id, img.style_id, img.x, img.y, img.scale, img.layer));
		// Expression and style ids keep their Hashtable keys as strings, while image ids are ints.
		Assert.Equal(("1", "smile", "2", "coat"), (c.Expressions[0].ExpressionId, c.Expressions[0].Name, c.Styles[0].StyleId, c.Styles[0].Name));
		var pos = Assert.Single(c.PositionList);
		// The position key "2" becomes the int position_id, and the "-pt" keys fill the _pt
		// fields.
		Assert.Equal((2, 10f, 5f, 0.9f, 11f, 6f, 0.8f, "left"), (pos.position_id, pos.x, pos.y, pos.scale, pos.x_pt, pos.y_pt, pos.scale_pt, pos.name));
	}
}
