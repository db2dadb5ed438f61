// Stand-in for the game's server (the "daeri" service that DsHttpsObject posts to): it answers every
// function CDnetworkMgr calls, in process, from its own state kept in one JSON file under
// Application.persistentDataPath (the clock, the guest ids it handed out, linked accounts, each id's
// saved userData, the coupons it knows, a mailbox per account, the admin notices).
using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;

namespace Stubs
{
	public static class GameServer
	{
		public const string FileName = "gameserver.json";

		// the clock moves with the player's (game) time; this is where it was last read
		static float _lastRealtime;

		public static string StatePath
		{
			get { return Path.Combine(Application.persistentDataPath, FileName); }
		}

		/// <summary> The reply JSON for one request, or null for a function the server does not have. </summary>
		public static string Answer(string func, string reqJson)
		{
			JsonObject req = JsonNode.Parse(string.IsNullOrEmpty(reqJson) ? "{}" : reqJson).AsObject();
			JsonObject state = Load();
			long now = Tick(state);
			JsonObject res;
			switch (func)
			{
			case "getCurrentTime": res = new JsonObject { ["success"] = true }; break;
			case "getGuestID": res = GuestId(state); break;
			case "accountLink": res = AccountLink(state, req); break;
			case "setUserData": res = SetUserData(state, req); break;
			case "getUserData": res = GetUserData(state, req); break;
			case "confirmCoupon": res = ConfirmCoupon(state, req, now); break;
			case "getMailList": res = GetMailList(state, req); break;
			case "confirmMail": res = ConfirmMail(state, req); break;
			case "getAdminNotice": res = new JsonObject { ["success"] = true, ["comments"] = state["notices"].DeepClone() }; break;
			case "cryptTest": res = new JsonObject { ["success"] = true, ["detail"] = new JsonObject {
				["testStr"] = Str(req["testStr"]), ["testInt"] = Num(req["testInt"]), ["testDouble"] = Real(req["testDouble"]) } }; break;
			default: return null;
			}
			res["currentTime"] = now;
			Save(state);
			return res.ToJsonString();
		}

		static JsonObject GuestId(JsonObject state)
		{
			long n = Num(state["nextGuest"]);
			state["nextGuest"] = n + 1;
			string id = "G" + n.ToString("D8");
			JsonObject mail = state["welcomeMail"].DeepClone().AsObject();
			mail["mailId"] = NewMailId(state);
			state["accounts"][id] = new JsonObject { ["links"] = new JsonObject(), ["coupons"] = new JsonArray(), ["mail"] = new JsonArray(mail) };
			return new JsonObject { ["success"] = true, ["guestID"] = id };
		}

		/// <summary>
		/// info 0: the account is (now) linked to the caller's id; 1: it belongs to another id, given
		/// in "id"; 2: the caller's id is unknown; 3: no account key/id; 5: the caller's id is linked
		/// to another account of that kind.
		/// </summary>
		static JsonObject AccountLink(JsonObject state, JsonObject req)
		{
			string id = Str(req["id"]);
			string kind = Str(req["accountKey"]);
			string linkId = Str(req[kind + "_id"]);
			JsonNode account = state["accounts"][id];
			int info;
			string owner = Str(state["links"][kind + ":" + linkId]);
			if (account == null) info = 2;
			else if (kind.Length == 0 || linkId.Length == 0) info = 3;
			else if (owner.Length > 0) info = owner == id ? 0 : 1;
			else if (account["links"][kind] != null) info = 5;
			else
			{
				account["links"][kind] = linkId;
				state["links"][kind + ":" + linkId] = id;
				info = 0;
			}
			return new JsonObject { ["success"] = true, ["info"] = info, ["id"] = info == 1 ? owner : id };
		}

		static JsonObject SetUserData(JsonObject state, JsonObject req)
		{
			JsonNode data = req["userData"];
			JsonNode account = data == null ? null : state["accounts"][Str(data["id"])];
			if (account == null) return new JsonObject { ["success"] = false, ["info"] = 1 };
			account["userData"] = data.DeepClone();
			return new JsonObject { ["success"] = true, ["info"] = 0 };
		}

		static JsonObject GetUserData(JsonObject state, JsonObject req)
		{
			JsonNode account = state["accounts"][Str(req["userId"])];
			if (account == null) return new JsonObject { ["success"] = false, ["info"] = 1 };
			if (account["userData"] == null) return new JsonObject { ["success"] = false, ["info"] = 2 };
			return new JsonObject { ["success"] = true, ["info"] = 0, ["userData"] = account["userData"].DeepClone() };
		}

		/// <summary> detail 0 with the item; fails with 1 unknown code, 2 already used by this account, 3 expired, 4 unknown account. </summary>
		static JsonObject ConfirmCoupon(JsonObject state, JsonObject req, long now)
		{
			string code = Str(req["coupon"]).Trim().ToUpperInvariant();
			JsonNode account = state["accounts"][Str(req["userId"])];
			JsonNode coupon = code.Length == 0 ? null : state["coupons"][code];
			int detail = 0;
			if (account == null) detail = 4;
			else if (coupon == null) detail = 1;
			else if (account["coupons"].AsArray().Any(c => Str(c) == code)) detail = 2;
			else if (coupon["until"] != null && now > Num(coupon["until"])) detail = 3;
			if (detail != 0) return new JsonObject { ["success"] = false, ["detail"] = detail };
			account["coupons"].AsArray().Add(code);
			return new JsonObject { ["success"] = true, ["detail"] = 0, ["item"] = coupon["item"].DeepClone() };
		}

		static JsonObject GetMailList(JsonObject state, JsonObject req)
		{
			JsonNode account = state["accounts"][Str(req["userId"])];
			JsonArray result = new JsonArray();
			if (account == null) return new JsonObject { ["success"] = false, ["result"] = result };
			JsonArray mail = account["mail"].AsArray();
			long count = Math.Max(1, Num(req["listCount"]));
			long first = (Math.Max(1, Num(req["page"])) - 1) * count;
			for (long i = first; i < mail.Count && i < first + count; i++)
			{
				result.Add(mail[(int)i].DeepClone());
			}
			return new JsonObject { ["success"] = true, ["result"] = result };
		}

		static JsonObject ConfirmMail(JsonObject state, JsonObject req)
		{
			string mailId = Str(req["mailId"]);
			foreach (var account in state["accounts"].AsObject())
			{
				JsonArray mail = account.Value["mail"].AsArray();
				for (int i = 0; i < mail.Count; i++)
				{
					if (Str(mail[i]["mailId"]) != mailId) continue;
					if (Flag(req["isDel"])) mail.RemoveAt(i);
					return new JsonObject { ["success"] = true, ["mailId"] = mailId };
				}
			}
			return new JsonObject { ["success"] = false, ["mailId"] = mailId };
		}

		static string NewMailId(JsonObject state)
		{
			long n = Num(state["nextMail"]);
			state["nextMail"] = n + 1;
			return "M" + n;
		}

		/// <summary> Advances the stored clock by the game time since it was last read and returns it in epoch seconds. </summary>
		static long Tick(JsonObject state)
		{
			float rt = Time.realtimeSinceStartup;
			double clock = Real(state["clock"]) + (rt >= _lastRealtime ? rt - _lastRealtime : rt);
			_lastRealtime = rt;
			state["clock"] = clock;
			return (long)clock;
		}

		/// <summary> The run ends: the stored clock is carried to this moment, so the next run goes on from here. </summary>
		public static void End()
		{
			if (!File.Exists(StatePath)) return;
			JsonObject state = Load();
			Tick(state);
			Save(state);
		}

		static JsonObject Load()
		{
			if (File.Exists(StatePath)) return JsonNode.Parse(File.ReadAllText(StatePath)).AsObject();
			_lastRealtime = Time.realtimeSinceStartup;
			// first run: the clock starts at GAME_SERVER_TIME (epoch seconds) if set, else at the wall
			// clock; the coupons and the welcome mail are set up
			string start = Environment.GetEnvironmentVariable("GAME_SERVER_TIME");
			return new JsonObject
			{
				["clock"] = string.IsNullOrEmpty(start) ? (double)DateTimeOffset.UtcNow.ToUnixTimeSeconds() : double.Parse(start, System.Globalization.CultureInfo.InvariantCulture),
				["nextGuest"] = 1,
				["nextMail"] = 1,
				["accounts"] = new JsonObject(),
				["links"] = new JsonObject(),
				["coupons"] = new JsonObject
				{
					["WELCOME"] = new JsonObject { ["item"] = new JsonObject { ["payType"] = 1, ["payValue"] = 100 } },
					["GOLDRUSH"] = new JsonObject { ["item"] = new JsonObject { ["payType"] = 0, ["payValue"] = 50000 } },
					["SPEEDUP"] = new JsonObject { ["item"] = new JsonObject { ["gameSpeed"] = 3600 } },
					["HALLOWEEN2017"] = new JsonObject { ["item"] = new JsonObject { ["payType"] = 2, ["payValue"] = 500 }, ["until"] = 1509494400 },
				},
				["welcomeMail"] = new JsonObject { ["message"] = "Welcome! A gift for your start.", ["item"] = new JsonObject { ["payType"] = 1, ["payValue"] = 50 } },
				["notices"] = new JsonArray("Welcome to the server.", "Coupons can be entered in the options."),
			};
		}

		static void Save(JsonObject state)
		{
			Directory.CreateDirectory(Path.GetDirectoryName(StatePath));
			File.WriteAllText(StatePath, state.ToJsonString());
		}

		// The client (DMSimpleJSON) may send numbers and flags as strings.
		static string Str(JsonNode n)
		{
			if (n == null) return string.Empty;
			string s;
			return n is JsonValue v && v.TryGetValue(out s) ? s : n.ToJsonString();
		}

		static long Num(JsonNode n)
		{
			double d;
			return double.TryParse(Str(n), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out d) ? (long)d : 0;
		}

		static double Real(JsonNode n)
		{
			double d;
			return double.TryParse(Str(n), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out d) ? d : 0;
		}

		static bool Flag(JsonNode n)
		{
			return string.Equals(Str(n), "true", StringComparison.OrdinalIgnoreCase) || Str(n) == "1";
		}
	}
}
