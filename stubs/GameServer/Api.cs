// Stand-in for the game server's API: one request = [code, params...], one reply = a map {code: payload}.
// State lives in memory (users, status, saves), seeded from data/ (see Seed.cs).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using MsgPack;

namespace GameServer
{
	/*
	 * PROTOCOL (the client's ApiManager/NetworkManager follow this; all bodies are MessagePack)
	 * POST /oauth  [uuid:str] -> {"token":str}   a new uuid makes a new user; a known one gets its token again.
	 * POST /api    header "Authorization: Bearer <token>", body [code:str, params...] -> 200 {code: payload, ...}
	 *   errors: 400 bad params, 401 unknown token, 402 not enough ticket/ruby/point, 403 refused (purchase,
	 *   chapter not reachable or not released), 404 unknown code or id; the body is a short text.
	 * GET|POST /files/<path>: icon/**, ads/** = blank PNG; assets/<pkg>/<hash> = chapter asset (plain);
	 *   manifests/<pkg>/<hash> = encrypted manifest, needs form (urlencoded/multipart) or query field
	 *   s3_encryption_key = its manifest record's key, else 403.
	 * Records go as their Unpack reads them: SAVE = {drama_id, episode_id, story_id, language_id, chapter_id,
	 *   command_id, save_slot, point, serial, last_played_at, version, data}; DSAVE = {drama_id, nickname, version}.
	 * Reply payloads: STATUS = {point, ticket, ruby, lang, free_ticket_time_stamp (unix s of the next refill, 0 = full),
	 *   email, identifier}; 050005 = [SAVE] to write locally (a SAVE whose chapter equals the local one and whose
	 *   command_id is 0 means "restore this chapter's backup": restart and reset); 050014 = [DSAVE] (empty until the
	 *   client sent one); DRAMA = DramaMaster map with episode_list and manifest_list (latest serial);
	 *   MANIFEST = {url, hash, version, key, serial, drama_id}.
	 * code   params (IApiManager order)                 -> reply codes
	 * 010001 login: -                                  -> 010001 {bonus:{ticket,ruby} (first login of a UTC day), drama_list:[{title, dmd:DRAMA}]
	 *        (non-empty only while the user has no save)}, 050001 STATUS, 020004 {drama_group, dmd_list:[DRAMA]},
	 *        010004 {dramas:[{image,package_name,url,at,weight}]}, 070001, 080001, 080002
	 * 010003 store url: -                              -> 010003 str
	 * 020001 product page: drama_id                    -> 020001 DRAMA
	 * 020002 resource: drama_id, package_name, [hash]  -> 020002 [[url, path, hash, encryption_key "", kb]] as asked
	 * 020005 search: keyword                           -> 020005 [{drama_id, title, comment, new_flg, package_name}]
	 * 020007 archived manifest: drama_id, serial       -> 020007 [MANIFEST]
	 * 050001 status / 050011 ticket refill: -          -> 050001
	 * 050004 save: SAVE|nil, DSAVE|nil                 -> 050005, 050014 (SAVE kept only for the server's chapter)
	 * 050005 episode start: drama, episode, chapter, slot -> 050005, 050014 (the server's save; new: chapter 1)
	 * 050006 reset: SAVE                               -> 050005 (chapter 1; command_id 0 if SAVE was at chapter 1), 050014
	 * 050007 language select: language_id              -> 050001
	 * 050008 story open: drama, episode, chapter, slot -> 050005, 050014, 050001; chapter = saved + 1 after its end;
	 *        1 ticket, plus the 040002 ruby cost while not released (403 if that cost is 0)
	 * 050009 story restart: drama, episode, chapter, slot -> 050005 (command_id 0), 050014, 050001; 1 ticket if chapter > 1
	 * 050010 timestamp: type                           -> 050010 now (unix s)
	 * 050012 email: email                              -> 050001 (400 without '@')
	 * 050016 debug chapter jump: drama, episode, chapter, slot -> 050005 (command_id 0 if same chapter), 050014; free
	 * 050017 story end: SAVE                           -> 050017 {bonus:{ticket,ruby}}, 040002 {available, ruby, day,
	 *        next_ts} of the next chapter, 050001, 050005, 050014; a chapter's first end earns chapter_bonus (point, ruby)
	 * 060001 shop: -                                   -> 060001 [[id, group, title, desc, sku, price(, num, bonus, deal)]], 060002 [exchange map]
	 * 060003 dummy purchase: shop product [..]; 060005/060006 purchase: sku, transaction_id -> 403 always
	 * 060004 exchange: exchange product {asset_id..}   -> 050001 (groups: 2 ruby, 3 ticket, 4 point)
	 * 070001 languages: -                              -> 070001 [{id, title, version, iso}]
	 * 070002 i18n: language_id                         -> 070002 {language_id, version, i18n:[[key, value]]}
	 * 080001 local products: type_id (-1 all), user_id, drama_id, episode_id, chapter_id (0 all) -> 080001 [[id, key,
	 *        type_id, drama_id, episode_id, chapter_id, rubies, tickets]], 080002 [[id, num]] owned
	 * 080002 local purchase: product [id..], num       -> 080002, 050001 (type 0/2 cost tickets, 1/3 rubies, x num)
	 * 090001 subscribe: event_key, user_token, remote_regist; 011001 choice: {..}; 011002 analytics: any;
	 *        011003 survey: {data, drama_id, episode_id, chapter_id, desc} -> same code: true (kept)
	 * 012001 debug init (status, saves, bonuses; language kept) / 012002 asset init / 012003 grant: asset_id
	 *        (4 ruby, 7 ticket), num -> 050001
	 */
	internal class Api
	{
		readonly Seed seed;
		readonly int refillSeconds;
		readonly Dictionary<string, User> users = new Dictionary<string, User>();
		int userCount;

		public Api(Seed seed, int refillSeconds)
		{
			this.seed = seed;
			this.refillSeconds = refillSeconds;
		}

		static long Now => DateTimeOffset.UtcNow.ToUnixTimeSeconds();

		public string Oauth(string uuid)
		{
			var u = users.Values.FirstOrDefault(x => x.Uuid == uuid);
			if (u == null)
			{
				u = new User { Uuid = uuid, Token = Guid.NewGuid().ToString("N"), Id = "U" + (++userCount).ToString("D6"), Lang = 0 };
				Init(u);
				users[u.Token] = u;
			}
			return u.Token;
		}

		public User Find(string token)
		{
			return token != null && users.TryGetValue(token, out var u) ? u : throw new HttpError(401, "unknown token");
		}

		public MessagePackObject Handle(User u, IList<MessagePackObject> req, string files)
		{
			MessagePackObject P(int i) => i < req.Count ? req[i] : throw new HttpError(400, "missing parameter " + i);
			int I(int i) => P(i).AsInt32();
			Refill(u);
			var code = P(0).AsString();
			var r = new MessagePackObjectDictionary();
			switch (code)
			{
			case "010001":
				int bt = 0, br = 0;
				var today = DateTime.UtcNow.ToString("yyyy-MM-dd");
				if (u.BonusDay != today)
				{
					u.BonusDay = today;
					Tickets(u, bt = seed.login_bonus.ticket);
					u.Ruby += br = seed.login_bonus.ruby;
				}
				var rec = u.Saves.Count > 0 ? new List<MessagePackObject>() : seed.recommend.Select(x => M("title", x.title, "dmd", DramaMap(Drama(x.drama_id), files))).ToList();
				r[code] = M("bonus", M("ticket", bt, "ruby", br), "drama_list", rec);
				r["050001"] = Status(u);
				r["020004"] = M("drama_group", seed.groups, "dmd_list", seed.dramas.Select(d => DramaMap(d, files)));
				r["010004"] = M("dramas", seed.ads.EnumerateArray().Select(a =>
				{
					var m = J(a).AsDictionary();
					m["image"] = files + m["image"].AsString();
					return new MessagePackObject(m);
				}));
				r["070001"] = Languages();
				r["080001"] = J(seed.local_products);
				r["080002"] = Owned(u);
				break;
			case "010003":
				r[code] = seed.store_url;
				break;
			case "020001":
				r[code] = DramaMap(Drama(I(1)), files);
				break;
			case "020002":
				var dr = Drama(I(1));
				if (P(2).AsString() != dr.package_name) throw new HttpError(404, "unknown package");
				r[code] = O(P(3).AsList().Select(h => seed.Assets.TryGetValue(h.AsString(), out var a)
					? L(files + "assets/" + dr.package_name + "/" + a.Hash, a.Path, a.Hash, "", Math.Max(1, (a.Bytes.Length + 1023) / 1024))
					: throw new HttpError(404, "unknown asset " + h.AsString())));
				break;
			case "020005":
				var word = P(1).AsString();
				r[code] = O(seed.dramas.Where(d => (d.title + " " + d.comment).Contains(word, StringComparison.OrdinalIgnoreCase))
					.Select(d => M("drama_id", d.drama_id, "title", d.title, "comment", d.comment, "new_flg", 1, "package_name", d.package_name)));
				break;
			case "020007":
				var da = Drama(I(1));
				r[code] = da.Manifests.ContainsKey(I(2)) ? L(ManifestMap(da, I(2), files)) : throw new HttpError(404, "unknown serial");
				break;
			case "050001":
			case "050011":
				r["050001"] = Status(u);
				break;
			case "050004":
			{
				Save s = null;
				int dramaId = 0;
				if (!P(1).IsNil)
				{
					var m = P(1).AsDictionary();
					s = GetSave(u, Int(m, "drama_id"), Int(m, "episode_id"), Int(m, "save_slot"));
					if (Int(m, "chapter_id") == s.Chapter) Merge(s, m);
					dramaId = s.Drama;
				}
				if (!P(2).IsNil)
				{
					var m = P(2).AsDictionary();
					dramaId = Drama(Int(m, "drama_id")).drama_id;
					u.Nicks[dramaId] = new[] { Str(m, "nickname"), Str(m, "version") };
				}
				Saves(r, u, dramaId, s, s?.Command ?? 0);
				break;
			}
			case "050005":
			{
				if (Episode(Drama(I(1)), I(2)).episode_type == 5) throw new HttpError(403, "episode disabled");
				var s = GetSave(u, I(1), I(2), I(4));
				Saves(r, u, s.Drama, s, s.Command);
				break;
			}
			case "050006":
			{
				var m = P(1).AsDictionary();
				var s = GetSave(u, Int(m, "drama_id"), Int(m, "episode_id"), Int(m, "save_slot"));
				s.Chapter = s.Command = 1;
				s.Point = 0;
				s.Data = "{}";
				s.Ended.Clear();
				Saves(r, u, s.Drama, s, Int(m, "chapter_id") == 1 ? 0 : 1);
				break;
			}
			case "050007":
				u.Lang = seed.languages.Any(l => l.id == I(1)) ? I(1) : throw new HttpError(400, "unknown language");
				r["050001"] = Status(u);
				break;
			case "050008":
			{
				var s = GetSave(u, I(1), I(2), I(4));
				var chapters = Episode(Drama(s.Drama), s.Episode).chapters;
				int c = I(3);
				if (c != s.Chapter + 1 || c > chapters.Count || !s.Ended.ContainsKey(s.Chapter)) throw new HttpError(403, "chapter " + c + " cannot be opened now");
				var ch = chapters[c - 1];
				bool released = Now >= s.Ended[c - 1] + ch.wait;
				if (!released && ch.ruby == 0) throw new HttpError(403, "chapter " + c + " is not released yet");
				Pay(u, 1, released ? 0 : ch.ruby);
				s.Chapter = c;
				s.Command = 1;
				Saves(r, u, s.Drama, s, 1);
				r["050001"] = Status(u);
				break;
			}
			case "050009":
			{
				var s = GetSave(u, I(1), I(2), I(4));
				if (I(3) != s.Chapter) throw new HttpError(403, "chapter " + I(3) + " is not the current chapter");
				if (s.Chapter > 1) Pay(u, 1, 0);
				s.Command = 1;
				Saves(r, u, s.Drama, s, 0);
				r["050001"] = Status(u);
				break;
			}
			case "050010":
				u.Kept.Add(M("code", code, "at", Now, "type", I(1)));
				r[code] = (int)Now;
				break;
			case "050012":
				u.Email = P(1).AsString().Contains('@') ? P(1).AsString() : throw new HttpError(400, "invalid email address");
				r["050001"] = Status(u);
				break;
			case "050016":
			{
				var s = GetSave(u, I(1), I(2), I(4));
				if (I(3) < 1 || I(3) > Episode(Drama(s.Drama), s.Episode).chapters.Count) throw new HttpError(400, "no such chapter");
				int cmd = I(3) == s.Chapter ? 0 : 1;
				s.Chapter = I(3);
				s.Command = 1;
				Saves(r, u, s.Drama, s, cmd);
				break;
			}
			case "050017":
			{
				var m = P(1).AsDictionary();
				var s = GetSave(u, Int(m, "drama_id"), Int(m, "episode_id"), Int(m, "save_slot"));
				int c = Int(m, "chapter_id");
				if (c < 1 || c > s.Chapter) throw new HttpError(403, "chapter " + c + " is not opened");
				if (c == s.Chapter) Merge(s, m);
				s.Ended[c] = Now;
				s.Point = Math.Max(s.Point, c);
				var bonus = new Stock();
				if (u.Completed.Add(s.Drama + "/" + s.Episode + "/" + c))
				{
					bonus = seed.chapter_bonus;
					u.Point += bonus.point;
					u.Ruby += bonus.ruby;
					Tickets(u, bonus.ticket);
				}
				r[code] = M("bonus", M("ticket", bonus.ticket, "ruby", bonus.ruby));
				var chapters = Episode(Drama(s.Drama), s.Episode).chapters;
				long at = c < chapters.Count ? s.Ended[c] + chapters[c].wait : 0;
				bool open = Now >= at;
				r["040002"] = M("available", open, "ruby", open ? 0 : chapters[c].ruby, "day", open ? 0 : (int)((at - Now + 86399) / 86400), "next_ts", open ? 0 : (int)at);
				r["050001"] = Status(u);
				Saves(r, u, s.Drama, s, s.Command);
				break;
			}
			case "060001":
				r[code] = J(seed.shop);
				r["060002"] = J(seed.exchange);
				break;
			case "060003":
			case "060005":
			case "060006":
				throw new HttpError(403, "store purchases are not available here");
			case "060004":
			{
				int id = RecordId(P(1), "asset_id");
				var ex = seed.exchange.EnumerateArray().FirstOrDefault(e => e.GetProperty("asset_id").GetInt32() == id);
				if (ex.ValueKind == JsonValueKind.Undefined) throw new HttpError(404, "unknown exchange product");
				int Get(string k) => ex.GetProperty(k).GetInt32();
				Give(u, Get("ex_asset_group_id"), -Get("ex_asset_num"));
				Give(u, Get("asset_group_id"), Get("asset_num"));
				r["050001"] = Status(u);
				break;
			}
			case "070001":
				r[code] = Languages();
				break;
			case "070002":
				var lang = seed.languages.FirstOrDefault(l => l.id == I(1)) ?? throw new HttpError(404, "unknown language");
				r[code] = M("language_id", lang.id, "version", lang.Version, "i18n", lang.Texts.Select(t => L(t.Key, t.Value)));
				break;
			case "080001":
				int[] f = { I(1), I(3), I(4), I(5) };
				r[code] = O(seed.local_products.EnumerateArray().Where(p => (f[0] < 0 || p[2].GetInt32() == f[0])
					&& Enumerable.Range(1, 3).All(k => f[k] <= 0 || p[k + 2].GetInt32() == f[k])).Select(J));
				r["080002"] = Owned(u);
				break;
			case "080002":
			{
				int id = RecordId(P(1), null), num = req.Count > 2 ? I(2) : 1;
				var p = seed.local_products.EnumerateArray().FirstOrDefault(x => x[0].GetInt32() == id);
				if (p.ValueKind == JsonValueKind.Undefined) throw new HttpError(404, "unknown local product");
				if (num < 1) throw new HttpError(400, "bad number");
				int type = p[2].GetInt32();
				Pay(u, type % 2 == 0 ? p[7].GetInt32() * num : 0, type % 2 == 1 ? p[6].GetInt32() * num : 0);
				u.Owned[id] = u.Owned.GetValueOrDefault(id) + num;
				r[code] = Owned(u);
				r["050001"] = Status(u);
				break;
			}
			case "090001":
			case "011001":
			case "011002":
			case "011003":
				u.Kept.Add(M("code", code, "at", Now, "params", req.Skip(1).ToList()));
				r[code] = true;
				break;
			case "012001":
				Init(u);
				r["050001"] = Status(u);
				break;
			case "012002":
				u.Point = seed.user.point;
				u.Ruby = seed.user.ruby;
				u.Ticket = seed.user.ticket;
				Tickets(u, 0);
				r["050001"] = Status(u);
				break;
			case "012003":
				if (I(2) < 1) throw new HttpError(400, "bad number");
				if (I(1) == 4) u.Ruby += I(2);
				else if (I(1) == 7) Tickets(u, I(2));
				else throw new HttpError(400, "unknown asset " + I(1));
				r["050001"] = Status(u);
				break;
			default:
				throw new HttpError(404, "unknown code " + code);
			}
			return new MessagePackObject(r);
		}

		void Init(User u)
		{
			u.Point = seed.user.point;
			u.Ruby = seed.user.ruby;
			u.Ticket = seed.user.ticket;
			u.RefillAt = 0;
			Tickets(u, 0);
			u.BonusDay = null;
			u.Saves.Clear();
			u.Nicks.Clear();
			u.Completed.Clear();
			u.Owned.Clear();
			u.Kept.Clear();
		}

		// Tickets below the maximum come back one per refill interval.
		void Tickets(User u, int delta)
		{
			u.Ticket += delta;
			if (u.Ticket >= seed.user.ticket_max) u.RefillAt = 0;
			else if (u.RefillAt == 0) u.RefillAt = Now + refillSeconds;
		}

		void Refill(User u)
		{
			while (u.RefillAt != 0 && Now >= u.RefillAt)
			{
				u.Ticket++;
				u.RefillAt = u.Ticket >= seed.user.ticket_max ? 0 : u.RefillAt + refillSeconds;
			}
		}

		void Pay(User u, int tickets, int rubies)
		{
			if (u.Ticket < tickets) throw new HttpError(402, "not enough tickets");
			if (u.Ruby < rubies) throw new HttpError(402, "not enough rubies");
			Tickets(u, -tickets);
			u.Ruby -= rubies;
		}

		void Give(User u, int group, int n)
		{
			if (group == 2) u.Ruby = u.Ruby + n >= 0 ? u.Ruby + n : throw new HttpError(402, "not enough rubies");
			else if (group == 3) Tickets(u, u.Ticket + n >= 0 ? n : throw new HttpError(402, "not enough tickets"));
			else if (group == 4) u.Point = u.Point + n >= 0 ? u.Point + n : throw new HttpError(402, "not enough points");
			else throw new HttpError(400, "unknown asset group " + group);
		}

		MessagePackObject Status(User u)
		{
			return M("point", u.Point, "ticket", u.Ticket, "ruby", u.Ruby, "lang", u.Lang,
				"free_ticket_time_stamp", (int)u.RefillAt, "email", u.Email, "identifier", u.Id);
		}

		MessagePackObject Languages()
		{
			return O(seed.languages.Select(l => M("id", l.id, "title", l.title, "version", l.Version, "iso", l.iso)));
		}

		static MessagePackObject Owned(User u)
		{
			return O(u.Owned.Select(o => L(o.Key, o.Value)));
		}

		Drama Drama(int id)
		{
			return seed.dramas.FirstOrDefault(d => d.drama_id == id) ?? throw new HttpError(404, "unknown drama " + id);
		}

		static Episode Episode(Drama d, int id)
		{
			return d.episodes.FirstOrDefault(e => e.episode_id == id) ?? throw new HttpError(404, "unknown episode " + id);
		}

		MessagePackObject DramaMap(Drama d, string files)
		{
			return M("drama_id", d.drama_id, "version", d.version, "serial", d.serial, "title", d.title,
				"package_name", d.package_name, "comment", d.comment, "desc", d.desc, "drama_type_id", d.drama_type_id,
				"episode_list", d.episodes.Select((e, i) => M("episode_id", e.episode_id, "key", e.key, "title", e.title,
					"desc", e.desc, "story_id", i + 1, "episode_type", e.episode_type,
					"chapter_num", e.chapter_num > 0 ? e.chapter_num : e.chapters.Count, "drama_id", d.drama_id)),
				"manifest_list", L(ManifestMap(d, d.serial, files)));
		}

		static MessagePackObject ManifestMap(Drama d, int serial, string files)
		{
			var m = d.Manifests[serial];
			return M("url", files + "manifests/" + d.package_name + "/" + m.Hash, "hash", m.Hash, "version", d.version,
				"key", m.Key, "serial", serial, "drama_id", d.drama_id);
		}

		Save GetSave(User u, int drama, int episode, int slot)
		{
			var d = Drama(drama);
			var e = Episode(d, episode);
			var key = drama + "/" + episode + "/" + slot;
			if (!u.Saves.TryGetValue(key, out var s))
				u.Saves[key] = s = new Save { Drama = drama, Episode = episode, Story = d.episodes.IndexOf(e) + 1, Slot = slot,
					Lang = u.Lang, Chapter = 1, Command = 1, Serial = d.serial, LastPlayedAt = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") };
			return s;
		}

		static void Merge(Save s, MessagePackObjectDictionary m)
		{
			s.Command = Math.Max(1, Int(m, "command_id"));
			s.Lang = Int(m, "language_id") > 0 ? Int(m, "language_id") : s.Lang;
			s.LastPlayedAt = Str(m, "last_played_at") is var t && t != "" ? t : s.LastPlayedAt;
			s.Version = Str(m, "version");
			s.Data = Str(m, "data") is var j && j != "" ? j : s.Data;
		}

		void Saves(MessagePackObjectDictionary r, User u, int drama, Save s, int command)
		{
			r["050005"] = s == null ? L() : L(M("drama_id", s.Drama, "episode_id", s.Episode, "story_id", s.Story,
				"language_id", s.Lang, "chapter_id", s.Chapter, "command_id", command, "save_slot", s.Slot, "point", s.Point,
				"serial", s.Serial, "last_played_at", s.LastPlayedAt, "version", s.Version, "data", s.Data));
			r["050014"] = u.Nicks.TryGetValue(drama, out var n) ? L(M("drama_id", drama, "nickname", n[0], "version", n[1])) : L();
		}

		static int Int(MessagePackObjectDictionary m, string k)
		{
			return m.TryGetValue(k, out var v) && !v.IsNil ? v.AsInt32() : 0;
		}

		static string Str(MessagePackObjectDictionary m, string k)
		{
			return m.TryGetValue(k, out var v) && !v.IsNil ? v.AsString() : "";
		}

		// A record sent as its id, as its positional array ([0] = id) or as its map (key = id).
		static int RecordId(MessagePackObject o, string key)
		{
			return o.IsList ? o.AsList()[0].AsInt32() : o.IsDictionary ? o.AsDictionary()[key].AsInt32() : o.AsInt32();
		}

		public static MessagePackObject M(params object[] kv)
		{
			var d = new MessagePackObjectDictionary();
			for (int i = 0; i < kv.Length; i += 2) d[(string)kv[i]] = O(kv[i + 1]);
			return new MessagePackObject(d);
		}

		static MessagePackObject L(params object[] items)
		{
			return new MessagePackObject(items.Select(O).ToList());
		}

		static MessagePackObject O(object v)
		{
			switch (v)
			{
			case null: return MessagePackObject.Nil;
			case MessagePackObject m: return m;
			case string s: return s;
			case bool b: return b;
			case int i: return i;
			case long l: return l;
			case JsonElement j: return J(j);
			case IEnumerable e: return new MessagePackObject(e.Cast<object>().Select(O).ToList());
			default: throw new ArgumentException("cannot pack " + v.GetType());
			}
		}

		static MessagePackObject J(JsonElement e)
		{
			switch (e.ValueKind)
			{
			case JsonValueKind.Object:
				var d = new MessagePackObjectDictionary();
				foreach (var p in e.EnumerateObject()) d[p.Name] = J(p.Value);
				return new MessagePackObject(d);
			case JsonValueKind.Array: return new MessagePackObject(e.EnumerateArray().Select(J).ToList());
			case JsonValueKind.String: return e.GetString();
			case JsonValueKind.Number: return e.GetInt32();
			case JsonValueKind.True: return true;
			case JsonValueKind.False: return false;
			default: return MessagePackObject.Nil;
			}
		}
	}

	internal class User
	{
		public string Uuid, Token, Id, Email = "", BonusDay;
		public int Point, Ticket, Ruby, Lang;
		public long RefillAt;
		public Dictionary<string, Save> Saves = new Dictionary<string, Save>();
		public Dictionary<int, string[]> Nicks = new Dictionary<int, string[]>();
		public HashSet<string> Completed = new HashSet<string>();
		public Dictionary<int, int> Owned = new Dictionary<int, int>();
		public List<MessagePackObject> Kept = new List<MessagePackObject>();
	}

	internal class Save
	{
		public int Drama, Episode, Story, Lang, Chapter, Command, Slot, Point, Serial;
		public string LastPlayedAt, Version = "", Data = "{}";
		public Dictionary<int, long> Ended = new Dictionary<int, long>();
	}

	internal class HttpError : Exception
	{
		public int Status;

		public HttpError(int status, string message) : base(message)
		{
			Status = status;
		}
	}
}
