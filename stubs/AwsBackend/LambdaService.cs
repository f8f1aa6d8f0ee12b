// Stand-in for the game's server on AWS (its Lambda functions): answers each function the client calls and applies the change to the user's records.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;
using Row = System.Collections.Generic.Dictionary<string, string>;

namespace AwsBackend
{
    /// <summary>
    /// The game's Lambda functions. Invoke runs one at once and returns its reply in the form the
    /// client parses ("1" done, "-1" refused, ...). Prices, limits and rewards come from the game's
    /// own tables (JSON arrays of string-valued rows) in GameDataFolder.
    /// </summary>
    public static class LambdaService
    {
        private const ulong WoodCoinId = 1400000001;
        private const ulong PetCoinId = 1400000014;
        private static readonly int[] GiftboxRequireCoins = { 100, 50, 30, 10 };
        private static readonly string[] Bodies = { "Kevine", "Siyeon", "William", "Marco" };
        private static readonly CultureInfo Invariant = CultureInfo.InvariantCulture;
        private static readonly Dictionary<string, string> ForcedReplies = new Dictionary<string, string>();
        private static readonly Dictionary<string, List<Row>> GameTables = new Dictionary<string, List<Row>>();
        private static readonly Random Random = new Random();

        /// <summary>
        /// Folder of the game's tables (Stat, Pet, Costume, Vip, AdsRewards .json); set by the host.
        /// </summary>
        public static string GameDataFolder { get; set; } = Path.Combine(Directory.GetCurrentDirectory(), "Assets", "AssetBundles", "jsondata");

        /// <summary>
        /// Test hook: every later call of the function returns this reply and changes nothing;
        /// null restores the function.
        /// </summary>
        public static void SetReply(string functionName, string reply)
        {
            ForcedReplies[functionName] = reply;
        }

        /// <summary>
        /// Runs the function on its payload (a JSON object with AccountId) and returns the reply.
        /// </summary>
        public static string Invoke(string functionName, string payloadJson)
        {
            string reply;
            if (ForcedReplies.TryGetValue(functionName, out reply) && reply != null)
            {
                return reply;
            }
            var args = new Row();
            using (var payload = JsonDocument.Parse(payloadJson))
            {
                foreach (var field in payload.RootElement.EnumerateObject())
                {
                    args[field.Name] = field.Value.ValueKind == JsonValueKind.String ? field.Value.GetString() : field.Value.GetRawText();
                }
            }
            reply = Run(functionName, args["AccountId"], args);
            UserTables.Save();
            return reply;
        }

        private static string Run(string function, string account, Row args)
        {
            string id;
            args.TryGetValue("Id", out id);
            switch (function)
            {
                case "MainGameStart":
                    return "1";
                case "MainGameEnd":
                    Gain(account, "Exp", Arg(args, "Exp"));
                    string[] coins = { "Wood", "Bronze", "Silver", "Gold" };
                    for (int i = 0; i < coins.Length; i++)
                    {
                        AddItem(account, WoodCoinId + (ulong)i, Arg(args, coins[i]));
                    }
                    AddItem(account, PetCoinId, Arg(args, "PetCoin"));
                    return ConsumeMetal(account, args);
                case "WarpStageSuccess":
                    Gain(account, "Exp", Arg(args, "Exp"));
                    Gain(account, "Relic", Arg(args, "Relic"));
                    return ConsumeMetal(account, args);
                case "UserLevelUp":
                    return Set(account, "UserLevel", Math.Max(Get(account, "UserLevel"), Arg(args, "Level")));
                case "ChapterBossKill":
                    return Set(account, "Chapter", Math.Max(Get(account, "Chapter"), Arg(args, "Chapter")));
                case "UpdateBodyId":
                    return Set(account, "BodyId", Arg(args, "BodyId"));
                case "OnClearTutorial":
                    (Find(account, UserTables.TutorialTable, "Id", id) ?? NewRow(account, UserTables.TutorialTable, "Id", "N:" + id))["IsClear"] = "BOOL:True";
                    return "1";
                case "CreateUserStat":
                case "LevelupUserStat":
                    return Buy(account, "Stat", UserTables.StatTable, "StatLevel", "LevelLimit", id, function[0] == 'C');
                case "CreateUserPet":
                case "LevelupUserPet":
                    return Buy(account, "Pet", UserTables.PetTable, "PetLevel", "MaxLevel", id, function[0] == 'C');
                case "EquipWithPet":
                    return Equip(account, new[] { "Atype", "Btype", "Ctype", "Dtype" }, (int)Arg(args, "Type"), "Pet", id);
                case "EquipWithForceMetal":
                    return Equip(account, Bodies, (int)Arg(args, "Type"), "ForceMetal", id);
                case "EquipWithCostume":
                    // The id's first two digits name the body: 13 Kevine, 08 Siyeon, 12 William, 11 Marco.
                    return Equip(account, Bodies, Array.IndexOf(new[] { "13", "08", "12", "11" }, ulong.Parse(id).ToString("D10").Substring(0, 2)), "Costume", id);
                case "LevelupUserCostume":
                    return LevelupCostume(account, id);
                case "OpenGiftBox":
                    return OpenGiftBox(account, (int)Arg(args, "Rarity"));
                case "OnRewardMission":
                    var mission = Find(account, UserTables.MissionTable, "Id", id) ?? NewRow(account, UserTables.MissionTable, "Id", "S:" + id);
                    mission["MissionCount"] = "N:" + (UserTables.Value(mission, "MissionCount") ?? "0");
                    mission["IsComplete"] = mission["IsReward"] = "BOOL:True";
                    return "1";
                case "OnVipDailyReward":
                    var daily = Find(account, UserTables.VipRewardTable, "VIPLevel", "-1") ?? NewRow(account, UserTables.VipRewardTable, "VIPLevel", "N:-1");
                    if (UserTables.Value(daily, "IsReward") == "True" && UserTables.IsToday(daily))
                    {
                        return "-1";
                    }
                    AddItem(account, ulong.Parse(id), Arg(args, "Quantity"));
                    daily["IsReward"] = "BOOL:True";
                    daily["RewardDay"] = "S:" + DateTime.Now.ToString("yyyy-MM-dd");
                    return "1";
                case "OnVipRankUpReward":
                    return VipRankUpReward(account, (int)Arg(args, "Level"));
                case "OnAdsComplete":
                    return AdsComplete(account, (int)Arg(args, "Id"));
                case "ShowRankInfo":
                    return RankInfo(account);
                case "ResetUserInfo":
                    UserTables.RemoveAccount(account);
                    return "1";
                default:
                    throw new ArgumentException("No Lambda function named " + function);
            }
        }

        // Buys a stat or pet (create) or its next level, paying the price of the next level: a stat by its
        // cost type (0 Exp, 1 Gem, 2 Relic, 3 ExpPowTwo, 4 ExpPowFour, as Stat.Cost), a pet its base Cost in
        // pet coins, or in gems less the pet discount of the account's VIP level (as Pet.Cost).
        private static string Buy(string account, string tableName, string userTable, string levelName, string limitName, string id, bool create)
        {
            var data = GameRow(tableName, "Id", id);
            var row = Find(account, userTable, "Id", id);
            if (data == null || (row != null) == create)
            {
                return "-1";
            }
            int level = row == null ? 0 : (int)Num(row, levelName);
            if (level >= Field(data, limitName))
            {
                return "-3";
            }
            double cost = Field(data, "Cost");
            int costType = (int)Field(data, "CostType");
            if (tableName == "Pet")
            {
                if (costType == 1)
                {
                    TakeItem(account, PetCoinId, cost);
                }
                else
                {
                    Spend(account, "Gem", cost - cost * (float)Field(GameRow("Vip", "Level", Get(account, "VipLevel").ToString(Invariant)), "PetDiscount"));
                }
            }
            else
            {
                int next = level + 1;
                cost *= costType == 0 ? Math.Pow(1.20f, level) : costType == 1 ? 1 + level : costType == 2 ? 1 + level * (1 + level / 3d)
                    : Math.Pow(next, costType == 3 ? 2 : 4) * (1 + next * 0.5f);
                Spend(account, costType == 1 ? "Gem" : costType == 2 ? "Relic" : "Exp", cost);
            }
            (row ?? NewRow(account, userTable, "Id", "S:" + id))[levelName] = N(level + 1);
            return "1";
        }

        // Stores the choice in the UserInfo attribute "Equipped" + slot name + kind.
        private static string Equip(string account, string[] slots, int slot, string kind, string id)
        {
            if (slot < 0 || slot >= slots.Length)
            {
                return "-1";
            }
            UserTables.InfoRow(account)["Equipped" + slots[slot] + kind] = "S:" + id;
            return "1";
        }

        // A spare copy (ExtraQuantity) raises the level for free; otherwise the costume's Price is paid in
        // gems ("-2": not enough gems). Replies the costume as JSON.
        private static string LevelupCostume(string account, string id)
        {
            var row = Find(account, UserTables.CostumeTable, "Id", id);
            var costume = GameRow("Costume", "Id", id);
            if (row == null || costume == null)
            {
                return "-1";
            }
            int extra = (int)Num(row, "ExtraQuantity");
            if (extra > 0)
            {
                extra--;
            }
            else if (Get(account, "Gem") < Field(costume, "Price"))
            {
                return "-2";
            }
            else
            {
                Spend(account, "Gem", Field(costume, "Price"));
            }
            int level = (int)Num(row, "CostumeLevel") + 1;
            row["CostumeLevel"] = N(level);
            row["ExtraQuantity"] = N(extra);
            return JsonSerializer.Serialize(new { Id = UserTables.Value(row, "Id"), CostumeLevel = level, ExtraQuantity = extra });
        }

        // Takes the box's coins and gives a random costume of that rarity: a new one at level 1, or a spare
        // copy of one owned. Replies the id in quotes.
        private static string OpenGiftBox(string account, int rarity)
        {
            var pool = GameTable("Costume").Where(c => Field(c, "Rarity") == rarity).ToList();
            if (rarity < 0 || rarity > 3 || pool.Count == 0 || ItemCount(account, WoodCoinId + (ulong)rarity) < GiftboxRequireCoins[rarity])
            {
                return "-1";
            }
            TakeItem(account, WoodCoinId + (ulong)rarity, GiftboxRequireCoins[rarity]);
            string id = ulong.Parse(pool[Random.Next(pool.Count)]["Id"]).ToString("D10");
            var row = Find(account, UserTables.CostumeTable, "Id", id);
            if (row == null)
            {
                row = NewRow(account, UserTables.CostumeTable, "Id", "S:" + id);
                row["CostumeLevel"] = N(1);
                row["ExtraQuantity"] = N(0);
            }
            else
            {
                row["ExtraQuantity"] = N(Num(row, "ExtraQuantity") + 1);
            }
            return "\"" + id + "\"";
        }

        // Once per VIP level: its LevelUpReward (gems, relic, ship items by position).
        private static string VipRankUpReward(string account, int level)
        {
            var vip = GameRow("Vip", "Level", level.ToString(Invariant));
            var row = Find(account, UserTables.VipRewardTable, "VIPLevel", level.ToString(Invariant));
            if (vip == null || (row != null && UserTables.Value(row, "IsReward") == "True"))
            {
                return "-1";
            }
            double[] rewards = vip["LevelUpReward"].Replace(" ", string.Empty).Split(',').Select(r => double.Parse(r, Invariant)).ToArray();
            Gain(account, "Gem", rewards.ElementAtOrDefault(0));
            Gain(account, "Relic", rewards.ElementAtOrDefault(1));
            AddItem(account, WoodCoinId + (ulong)Math.Max(0, level / 3 - 1), rewards.ElementAtOrDefault(2));
            (row ?? NewRow(account, UserTables.VipRewardTable, "VIPLevel", "N:" + level))["IsReward"] = "BOOL:True";
            return "1";
        }

        // The reward of ad slot index (AdsRewards row): ["2", new gem total] or ["itemId", quantity].
        private static string AdsComplete(string account, int index)
        {
            var rewards = GameTable("AdsRewards");
            if (index < 0 || index >= rewards.Count)
            {
                return "-1";
            }
            string rewardId = rewards[index]["RewardId"];
            double count = Field(rewards[index], "RewardCount");
            if (rewardId == "2")
            {
                Gain(account, "Gem", count);
                count = Get(account, "Gem");
            }
            else
            {
                AddItem(account, ulong.Parse(rewardId), count);
            }
            return JsonSerializer.Serialize(new object[] { rewardId, count });
        }

        // [my rank, [name, level, chapter] of the top ten], ranked by level, then chapter.
        private static string RankInfo(string account)
        {
            var ranked = UserTables.AccountIds.Where(a => UserTables.Rows(a, UserTables.UserInfoTable).Count > 0)
                .OrderByDescending(a => Get(a, "UserLevel")).ThenByDescending(a => Get(a, "Chapter")).ThenBy(a => a, StringComparer.Ordinal).ToList();
            var reply = new List<object> { ranked.Contains(account) ? ranked.IndexOf(account) + 1 : ranked.Count + 1 };
            reply.AddRange(ranked.Take(10).Select(a => new object[] { UserTables.Value(UserTables.InfoRow(a), "UserName") ?? string.Empty, (int)Get(a, "UserLevel"), (int)Get(a, "Chapter") }));
            return JsonSerializer.Serialize(reply);
        }

        // Takes the force metal used up in the run (MetalId, ConsumedMetal).
        private static string ConsumeMetal(string account, Row args)
        {
            string metalId;
            if (args.TryGetValue("MetalId", out metalId) && ulong.Parse(metalId) != 0)
            {
                TakeItem(account, ulong.Parse(metalId), Arg(args, "ConsumedMetal"));
            }
            return "1";
        }

        private static double Arg(Row args, string name)
        {
            string value;
            return args.TryGetValue(name, out value) && value.Length > 0 ? double.Parse(value, Invariant) : 0;
        }

        private static string N(double value)
        {
            return "N:" + value.ToString("R", Invariant);
        }

        private static double Num(Row row, string attribute)
        {
            string value = UserTables.Value(row, attribute);
            return value != null ? double.Parse(value, Invariant) : 0;
        }

        private static double Get(string account, string attribute)
        {
            return Num(UserTables.InfoRow(account), attribute);
        }

        private static string Set(string account, string attribute, double value)
        {
            UserTables.InfoRow(account)[attribute] = N(value);
            return "1";
        }

        // Adds to a UserInfo number; exp gains add to TotalExp as well.
        private static void Gain(string account, string attribute, double amount)
        {
            Set(account, attribute, Get(account, attribute) + amount);
            if (attribute == "Exp" && amount > 0)
            {
                Set(account, "TotalExp", Get(account, "TotalExp") + amount);
            }
        }

        private static void Spend(string account, string attribute, double amount)
        {
            Set(account, attribute, Math.Max(0, Get(account, attribute) - amount));
        }

        private static Row Find(string account, string table, string keyAttribute, string key)
        {
            return UserTables.Rows(account, table).FirstOrDefault(r => UserTables.SameKey(r, keyAttribute, key));
        }

        private static Row NewRow(string account, string table, string keyAttribute, string key)
        {
            var row = new Row { { "AccountId", "S:" + account }, { keyAttribute, key } };
            UserTables.Rows(account, table).Add(row);
            return row;
        }

        private static List<Row> ItemRows(string account, ulong itemId)
        {
            return UserTables.Rows(account, UserTables.ItemTable).Where(r => UserTables.SameKey(r, "ItemId", itemId.ToString(Invariant))).ToList();
        }

        private static double ItemCount(string account, ulong itemId)
        {
            return ItemRows(account, itemId).Sum(r => Num(r, "Quantity"));
        }

        private static void AddItem(string account, ulong itemId, double quantity)
        {
            if (quantity > 0)
            {
                var row = ItemRows(account, itemId).FirstOrDefault() ?? NewRow(account, UserTables.ItemTable, "UUID", "S:" + Guid.NewGuid());
                row["ItemId"] = "S:" + itemId.ToString("D10");
                row["Quantity"] = N(Num(row, "Quantity") + quantity);
            }
        }

        // Takes up to the quantity (never below zero); emptied rows go.
        private static void TakeItem(string account, ulong itemId, double quantity)
        {
            foreach (var row in ItemRows(account, itemId))
            {
                double taken = Math.Min(quantity, Num(row, "Quantity"));
                quantity -= taken;
                row["Quantity"] = N(Num(row, "Quantity") - taken);
                if (Num(row, "Quantity") <= 0)
                {
                    UserTables.Rows(account, UserTables.ItemTable).Remove(row);
                }
            }
        }

        private static double Field(Row row, string field)
        {
            return double.Parse(row[field], Invariant);
        }

        private static Row GameRow(string table, string keyField, string key)
        {
            ulong wanted;
            ulong.TryParse(key, out wanted);
            return GameTable(table).FirstOrDefault(r => ulong.TryParse(r[keyField], out ulong id) && id == wanted);
        }

        // A table of GameDataFolder, read once; empty when the file is missing.
        private static List<Row> GameTable(string name)
        {
            string path = Path.Combine(GameDataFolder, name + ".json");
            List<Row> rows;
            if (!GameTables.TryGetValue(path, out rows))
            {
                GameTables[path] = rows = !File.Exists(path) ? new List<Row>() : JsonDocument.Parse(File.ReadAllText(path)).RootElement.EnumerateArray()
                    .Select(r => r.EnumerateObject().ToDictionary(f => f.Name, f => f.Value.ValueKind == JsonValueKind.String ? f.Value.GetString() : f.Value.GetRawText())).ToList();
            }
            return rows;
        }
    }
}
