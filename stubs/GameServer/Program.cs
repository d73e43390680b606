// Stand-in for the game's server: not the real server, it answers the paths the client calls
// from the plain JSON files under data/ (see README). Listens where --urls says, on 127.0.0.1.
using System.Collections.Concurrent;
using System.IO.Compression;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace GameServer
{
	public static class Program
	{
		static readonly string DataDir = Path.Combine(AppContext.BaseDirectory, "data");

		// The client refuses shorter transfer codes itself (StartScript.MIGRATECODE_LENGTH).
		const int MigrateCodeLength = 6;

		// Paths whose data file leaves out the locale and version the client names.
		static readonly (Regex Path, string File)[] Routes = {
			// An empty locale (".") leaves the path without that segment.
			(new Regex(@"^data/latest/(?:[^/]+/)?([^/]+)$"), "data/latest/$1"),
			(new Regex(@"^data/resource/latest/(?:[^/]+/)?([^/]+)$"), "data/resource/$1"),
			(new Regex(@"^data/resource/diff/(?:[^/]+/)?([^/]+)/[^/]+$"), "data/resource/$1"),
		};

		// The player's status travels with these paths' answers as the interrupt event the client
		// reads (HTTP/InterruptDispatcher.cs).
		static readonly Dictionary<string, string> StatusEvents = new Dictionary<string, string> {
			["api/user/status"] = "update_muser",
			["api/wallet/query"] = "update_wallet",
		};

		// The live host's paths: the client reads their file at the top level, without the envelope.
		static readonly string[] LivePaths = { "accounts/", "push_notification/", "wallet/" };

		// The variant that --variant NAME selects: its files under data/variants/NAME/ answer
		// in place of the same paths' files under data/ (e.g. a new account's device verify).
		static string variant;

		public static void Main(string[] args)
		{
			Build(args).Run();
		}

		/// <summary>Starts the server in-process (tests): "http://127.0.0.1:0" takes a free port,
		/// which the returned app's Urls then names.</summary>
		public static WebApplication Start(string url, string variantName = null)
		{
			WebApplication app = Build(variantName == null ? new[] { "--urls", url } : new[] { "--urls", url, "--variant", variantName });
			app.StartAsync().GetAwaiter().GetResult();
			return app;
		}

		static WebApplication Build(string[] args)
		{
			WebApplicationBuilder builder = WebApplication.CreateBuilder(args);
			variant = builder.Configuration["variant"];
			builder.Logging.SetMinimumLevel(LogLevel.Warning);
			WebApplication app = builder.Build();

			// What /api/user/data/set/<key> stores, starting from data/userdata.json.
			var userData = new ConcurrentDictionary<string, JsonNode>();
			foreach (KeyValuePair<string, JsonNode> kv in Read("userdata").AsObject()) {
				userData[kv.Key] = kv.Value.DeepClone();
			}
			// Each folder under data/packages/ is a DLC package's zip on the static host.
			var zips = Directory.GetDirectories(Path.Combine(DataDir, "packages"))
				.ToDictionary(dir => "packages/" + Path.GetFileName(dir) + ".zip", Zip);

			app.Run(async context => {
				string path = context.Request.Path.Value.Trim('/');
				context.Response.Headers["X-Application-Status"] = "1";
				if (zips.TryGetValue(path, out byte[] zip)) {
					context.Response.ContentType = "application/zip";
					await context.Response.Body.WriteAsync(zip);
					return;
				}
				// Art (images, sounds, models) does not exist: each file is a blank placeholder.
				if (path.StartsWith("static/resource/")) {
					context.Response.ContentType = "application/octet-stream";
					return;
				}
				string text = await new StreamReader(context.Request.Body).ReadToEndAsync();
				var events = new JsonArray();
				(int status, JsonNode data) = Answer(path, text.Length > 0 ? JsonNode.Parse(text) : null, userData, events);
				if (status == 200 && !LivePaths.Any(path.StartsWith)) {
					data = new JsonObject { ["data"] = data, ["interrupt_events"] = events };
				}
				context.Response.StatusCode = status;
				context.Response.ContentType = "application/json";
				await context.Response.WriteAsync(data?.ToJsonString() ?? "{}");
			});
			return app;
		}

		/// <summary>The status and data of one request; a bulk request answers each of its
		/// requests in order, the player's status events of all of them gathered in EVENTS.</summary>
		static (int, JsonNode) Answer(string path, JsonNode body, ConcurrentDictionary<string, JsonNode> userData, JsonArray events)
		{
			if (path == "api/bulk") {
				var results = new JsonArray();
				var named = new Dictionary<string, JsonNode>();
				foreach (JsonNode request in body["requests"].AsArray()) {
					string api = ((string)request["api"]).Split('?')[0];
					JsonNode result = Answer(api.Substring(api.IndexOf(' ') + 1).Trim('/'), Resolve(request["data"], named), userData, events).Item2;
					if (request["name"] != null) {
						named[(string)request["name"]] = result;
					}
					results.Add(result);
				}
				return (200, new JsonObject { ["results"] = results });
			}
			Match user = Regex.Match(path, "^api/user/data/(get|set)/(.+)$");
			if (user.Success) {
				string key = user.Groups[2].Value;
				if (user.Groups[1].Value == "set") {
					userData[key] = body["set_data"].DeepClone();
					return (200, new JsonObject());
				}
				return (200, new JsonObject { ["userdata"] = userData.TryGetValue(key, out JsonNode value) ? value.DeepClone() : new JsonObject() });
			}
			if (path == "device/migrate" && ((string)body?["migrate_code"] ?? string.Empty).Length < MigrateCodeLength) {
				return (406, Read("device/migrate_refused"));
			}
			// A shop use (a recovery, the student capacity) costs a stone: refused while the player's wallet holds none.
			if (path == "api/shop/use" && (int)Read("api/wallet/query")["balance"] < 1) {
				return (406, Read("api/shop/use_refused"));
			}
			// A friend code is a player's file under api/friend/search/referral/: a code no player has is refused.
			if (path.StartsWith("api/friend/search/referral/") && !File.Exists(FileOf(path))) {
				return (406, Read("api/friend/search/referral_refused"));
			}

			string file = path;
			foreach ((Regex pattern, string target) in Routes) {
				if (pattern.IsMatch(path)) {
					file = pattern.Replace(path, target);
					break;
				}
			}
			// Trailing ids (digits, commas) name what the request asks for; the file is the path
			// without them.
			while (!File.Exists(FileOf(file)) && Regex.IsMatch(file, "/[0-9,]+$")) {
				file = file.Substring(0, file.LastIndexOf('/'));
			}
			if (!File.Exists(FileOf(file))) {
				Console.Error.WriteLine("GameServer: no data for /" + path);
				return (404, null);
			}
			// A file <file>.<field>-<value> beside the answer answers a request whose body's field has
			// that value (the card a combine is done on; a list's values joined by commas), and one
			// beside that (<file>.<field>-<value>.<field>-<value>) a request with both values.
			for (string chosen = file; chosen != null; ) {
				file = chosen;
				chosen = body is JsonObject fields ? fields.Select(kv => file + "." + kv.Key + "-" + (kv.Value is JsonArray list ? string.Join(",", list) : kv.Value)).FirstOrDefault(f => File.Exists(FileOf(f))) : null;
			}
			JsonNode data = Read(file);
			// A greeting of all greets the friends the request names, each for a greeting's points.
			if (path == "api/greet/bulkgreet" && body?["target_player_ids"] is JsonArray greeted) {
				data["to_player_ids"] = greeted.DeepClone();
				data["point"] = (int)Read("api/greet/greet")["point"] * greeted.Count;
				data["after_point"] = (int)data["before_point"] + (int)data["point"];
			}
			// A lesson quest's answers tell of the quest entered (its type, id and difficulty) and the
			// end signal's of the score the lesson sent.
			if (path == "api/quest/enter") {
				userData["quest_status"] = new JsonObject { ["quest_type"] = body["quest_type"].DeepClone(), ["quest_id"] = body["quest_id"].DeepClone(), ["difficulty"] = body["difficulty"].DeepClone() };
			}
			if (path.StartsWith("api/quest/") && data["quest_status"] is JsonObject quest && userData.TryGetValue("quest_status", out JsonNode entered)) {
				foreach (KeyValuePair<string, JsonNode> kv in entered.AsObject()) {
					quest[kv.Key] = kv.Value.DeepClone();
				}
				if (body?["total_score"] != null) {
					quest["score"] = body["total_score"].DeepClone();
				}
			}
			// The scenario quest's taps sent (execute_count) add up for their area, whose records in
			// the answers (player_area) carry the sum.
			if (path == "api/scenarioquest/execute") {
				string key = "scenarioquest_area_" + body["area_id"];
				userData[key] = (userData.TryGetValue(key, out JsonNode sent) ? (int)sent : 0) + (int)body["execute_count"];
			}
			if (path.StartsWith("api/scenarioquest/")) {
				foreach (JsonObject area in Descendants(data).OfType<JsonObject>().Where(o => o["area_id"] != null).ToList()) {
					if (userData.TryGetValue("scenarioquest_area_" + area["area_id"], out JsonNode count)) {
						area["current_execute_count"] = count.DeepClone();
					}
				}
			}
			// So do the festival quest's, in its records (player_gvgquest).
			if (path == "api/gvgquest/execute") {
				userData["gvgquest"] = (userData.TryGetValue("gvgquest", out JsonNode done) ? (int)done : 0) + (int)body["execute_count"];
			}
			if (path.StartsWith("api/gvgquest/") && data["player_gvgquest"] is JsonObject gvgQuest && userData.TryGetValue("gvgquest", out JsonNode executed)) {
				gvgQuest["current_execute_count"] = executed.DeepClone();
			}
			// The player's money, kept from the status's: an executed combine spends its consume_money, a
			// sale gains its cards' and teachers' sale prices (master data); the answer and the status carry it.
			if (path.StartsWith("api/card/") && body?["execute"] is JsonValue execute && (bool)execute) {
				JsonNode cards = Read("data/latest/card.card")["data"], teachers = Read("data/latest/card.buildupmaterial")["data"];
				JsonArray owned = Read("api/card/list")["card_list"].AsArray();
				int money = (userData.TryGetValue("money", out JsonNode kept) ? (int)kept : (int)Read("api/user/status")["money"]) - ((int?)data["consume_money"] ?? 0);
				foreach (JsonNode id in body["playercard_list"]?.AsArray() ?? new JsonArray()) {
					money += (int)cards[owned.First(c => c["id"].ToString() == id.ToString())["card_id"].ToString()]["sale_price"];
				}
				foreach (KeyValuePair<string, JsonNode> kv in body["buildupmaterial_dict"]?.AsObject() ?? new JsonObject()) {
					money += (int)teachers[kv.Key]["sale_price"] * (int)kv.Value;
				}
				userData["money"] = money;
				data["money"] = money;
				events.Add(new JsonObject { ["event_name"] = "update_muser", ["data"] = new JsonObject { ["money"] = money } });
			}
			if (file == "api/user/status" && userData.TryGetValue("money", out JsonNode spent)) {
				data["money"] = spent.DeepClone();
			}
			// The guild the player founded (its name, as its leader) or joined by an approved invitation
			// (the invited guild's own data and members, as a member), forgotten on leaving or disbanding it: guild/index answers as
			// for it (data/api/guild/index.founded, index.joined), the status carries the joining.
			if (path == "api/guild/organizer/organize" && body?["guild_name"] != null) {
				userData["guild"] = Read("api/guild/index.founded");
				userData["guild"]["guild"]["name"] = body["guild_name"].DeepClone();
			}
			if (path == "api/guild/other/invite/approve") {
				userData["guild"] = Read("api/guild/index.joined");
				JsonNode invited = Answer("api/guild/other/index/" + body["guild_id"], null, userData, new JsonArray()).Item2;
				foreach (KeyValuePair<string, JsonNode> kv in invited["guild"].AsObject()) {
					userData["guild"]["guild"][kv.Key] = kv.Value.DeepClone();
				}
				// Its members, and the player among them.
				userData["guild"]["member_list"] = new JsonArray(invited["member_list"].AsArray().Concat(userData["guild"]["member_list"].AsArray()).Select(m => m.DeepClone()).ToArray());
			}
			if (path == "api/guild/organizer/leave/voluntary" || path == "api/guild/organizer/disband") {
				userData["guild"] = new JsonObject { ["joined"] = false };
			}
			// A guild's rename and tradition answer with the guild that guild/index answers for.
			if (path == "api/guild/organizer/name/modify" || path == "api/guild/organizer/tradition") {
				data["guild"] = Answer("api/guild/index", null, userData, new JsonArray()).Item2["guild"].DeepClone();
			}
			// A guild invitation rejected is kept: the invitation lists (the list, the reject's answer) leave its guild out.
			if (path == "api/guild/other/invite/reject") {
				((JsonArray)userData.GetOrAdd("invites_rejected", _ => new JsonArray())).Add(body["guild_id"].ToString());
				data["guild_list"] = Read("api/guild/other/invite/list")["guild_list"].DeepClone();
			}
			if (path.StartsWith("api/guild/other/invite/") && data["guild_list"] is JsonArray invites && userData.TryGetValue("invites_rejected", out JsonNode rejected)) {
				foreach (JsonNode invite in invites.Where(g => rejected.AsArray().Any(id => (string)id == g["id"].ToString())).ToList()) {
					invites.Remove(invite);
				}
			}
			// A guild renamed: the answer carries the name sent.
			if (path == "api/guild/organizer/name/modify") {
				data["guild"]["name"] = body["guild_name"].DeepClone();
			}
			// So does its tradition set (the request's activity is the guild's activities).
			if (path == "api/guild/organizer/tradition") {
				foreach (string field in new[] { "activity", "beginner", "gvg_activity", "is_auto_approve", "comment" }) {
					data["guild"][field == "activity" ? "activities" : field] = body[field].DeepClone();
				}
			}
			if (file == "api/guild/index" && userData.TryGetValue("guild", out JsonNode guild)) {
				data = guild.DeepClone();
			}
			// The board answers with the player's role in the guild that guild/index answers for.
			if (file == "api/guild/bbs/list") {
				data["role"] = Answer("api/guild/index", null, userData, new JsonArray()).Item2["role"]?.DeepClone();
			}
			if (file == "api/user/status" && userData.TryGetValue("guild", out JsonNode joined)) {
				data["is_guild_join"] = joined["joined"].DeepClone();
			}
			// A festival comment written is kept: the comment lists (index, the write's answer) carry it after their own, as the battle's player's.
			if (path == "api/guildbattle/battle/comment/write") {
				var comments = (JsonArray)userData.GetOrAdd("gvg_comments", _ => new JsonArray());
				comments.Add(new JsonObject { ["id"] = data["comment_list"].AsArray().Count + comments.Count + 1, ["player_id"] = Read("api/guildbattle/battle/index")["gvg_player"]["player_id"].DeepClone(), ["created_at"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), ["message"] = body["comment"].DeepClone() });
			}
			if (path.StartsWith("api/guildbattle/battle/comment/") && userData.TryGetValue("gvg_comments", out JsonNode written)) {
				foreach (JsonNode comment in written.AsArray()) {
					data["comment_list"].AsArray().Add(comment.DeepClone());
				}
			}
			// The login bonus rewards once a day: a later stamp that day answers it received (is_reward false).
			if (path == "api/loginbonus/stamp") {
				string today = DateTime.Today.ToString("yyyy-MM-dd");
				if (userData.TryGetValue("loginbonus_stamped", out JsonNode stamped) && (string)stamped == today) {
					data["is_reward"] = false;
				}
				userData["loginbonus_stamped"] = today;
			}
			if (StatusEvents.TryGetValue(file, out string eventName)) {
				events.Add(new JsonObject { ["event_name"] = eventName, ["data"] = data.DeepClone() });
			}
			// A request that spends points answers with the player's status after it (<path>.status).
			if (File.Exists(FileOf(file + ".status"))) {
				events.Add(new JsonObject { ["event_name"] = "update_muser", ["data"] = Read(file + ".status") });
			}
			return (200, data);
		}

		/// <summary>A bulk request's data value "$.NAME..." (JSONPath into the earlier result
		/// named NAME: steps ".key", "..key", "..[a,b]", "[*]", ".*") becomes the list of the values
		/// it selects.</summary>
		static JsonNode Resolve(JsonNode data, Dictionary<string, JsonNode> named)
		{
			if (data is JsonObject values) {
				foreach (KeyValuePair<string, JsonNode> kv in values.ToArray()) {
					Match path = kv.Value is JsonValue ? Regex.Match(kv.Value.ToString(), @"^\$\.(\w+)(.*)$") : Match.Empty;
					if (path.Success && named.TryGetValue(path.Groups[1].Value, out JsonNode result)) {
						values[kv.Key] = new JsonArray(Select(result, path.Groups[2].Value).Select(n => n.DeepClone()).ToArray());
					}
				}
			}
			return data;
		}

		static IEnumerable<JsonNode> Select(JsonNode from, string steps)
		{
			IEnumerable<JsonNode> nodes = new[] { from };
			foreach (Match step in Regex.Matches(steps, @"\[\*\]|(\.\.?)(?:\[([^\]]+)\]|(\*|\w+))")) {
				if (step.Value == "[*]" || step.Groups[3].Value == "*") {
					nodes = nodes.SelectMany(Children).ToArray();
					continue;
				}
				string[] keys = (step.Groups[2].Success ? step.Groups[2].Value : step.Groups[3].Value).Split(',');
				IEnumerable<JsonNode> at = step.Groups[1].Value == ".." ? nodes.SelectMany(Descendants) : nodes;
				nodes = at.OfType<JsonObject>().SelectMany(o => keys.Select(k => o[k.Trim()])).Where(n => n != null).ToArray();
			}
			return nodes;
		}

		static IEnumerable<JsonNode> Children(JsonNode node)
		{
			return node is JsonObject o ? o.Select(kv => kv.Value) : node is JsonArray a ? a : Enumerable.Empty<JsonNode>();
		}

		static IEnumerable<JsonNode> Descendants(JsonNode node)
		{
			return new[] { node }.Concat(Children(node).Where(n => n != null).SelectMany(Descendants));
		}

		static string FileOf(string name)
		{
			string file = Path.Combine(DataDir, "variants", variant ?? string.Empty, name + ".json");
			return variant != null && File.Exists(file) ? file : Path.Combine(DataDir, name + ".json");
		}

		static JsonNode Read(string name)
		{
			return JsonNode.Parse(File.ReadAllText(FileOf(name)));
		}

		static byte[] Zip(string dir)
		{
			var stream = new MemoryStream();
			using (var archive = new ZipArchive(stream, ZipArchiveMode.Create, true)) {
				foreach (string file in Directory.GetFiles(dir, "*", SearchOption.AllDirectories)) {
					archive.CreateEntryFromFile(file, Path.GetRelativePath(dir, file).Replace('\\', '/'));
				}
			}
			return stream.ToArray();
		}
	}
}
