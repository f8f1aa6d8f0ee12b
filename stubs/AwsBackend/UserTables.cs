// Stand-in for the game's server on AWS (DynamoDB user tables): every account's records kept in a local JSON file.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;
using Amazon.DynamoDBv2.Model;
using UnityEngine;

namespace AwsBackend
{
    /// <summary>
    /// The user tables, keyed by AccountId, kept in aws-user-records.json under
    /// Application.persistentDataPath (a new player has no rows). Each row holds AccountId and the
    /// attributes User.Update*List reads; the Lambda functions change them.
    /// </summary>
    public static class UserTables
    {
        public const string UserInfoTable = "UserInfo";
        public const string TutorialTable = "UserTutorial";
        public const string MissionTable = "UserMission";
        public const string PetTable = "UserPet";
        public const string StatTable = "UserStat";
        public const string ShopPackageTable = "UserShopPackage";
        public const string CostumeTable = "UserCostume";
        public const string VipRewardTable = "UserVipReward";
        public const string ItemTable = "UserItem";

        // Each table's sort key; the UserInfo table has one row per account.
        private static readonly Dictionary<string, string> SortKeys = new Dictionary<string, string>
        {
            { UserInfoTable, null }, { TutorialTable, "Id" }, { MissionTable, "Id" }, { PetTable, "Id" }, { StatTable, "Id" },
            { ShopPackageTable, "Id" }, { CostumeTable, "Id" }, { VipRewardTable, "VIPLevel" }, { ItemTable, "UUID" },
        };

        private static string _loadedPath;
        // account → table → rows; a stored value is "S:text", "N:number" or "BOOL:true/false".
        private static Dictionary<string, Dictionary<string, List<Dictionary<string, string>>>> _accounts;

        /// <summary>
        /// The account's rows. The VIP daily-reward row (VIPLevel -1) reads IsReward false once its
        /// day has passed.
        /// </summary>
        public static List<Dictionary<string, AttributeValue>> Query(string tableName, string accountId)
        {
            return Rows(accountId, tableName).Select(row => row.ToDictionary(a => a.Key, a =>
                a.Key == "IsReward" && Value(row, "VIPLevel") == "-1" && !IsToday(row) ? new AttributeValue { BOOL = false } : ToAttribute(a.Value))).ToList();
        }

        /// <summary>
        /// Writes a row (holding AccountId), replacing the row with the same sort key.
        /// </summary>
        public static void Put(string tableName, Dictionary<string, AttributeValue> item)
        {
            var row = item.ToDictionary(a => a.Key, a => a.Value.S != null ? "S:" + a.Value.S : a.Value.N != null ? "N:" + a.Value.N : "BOOL:" + a.Value.BOOL);
            var rows = Rows(item["AccountId"].S, tableName);
            string sortKey = SortKeys[tableName];
            rows.RemoveAll(r => sortKey == null || SameKey(r, sortKey, row[sortKey].Substring(row[sortKey].IndexOf(':') + 1)));
            rows.Add(row);
            Save();
        }

        /// <summary>
        /// The account's UserInfo row as a new T (public properties named as the attributes); null
        /// when the account has none.
        /// </summary>
        public static T LoadUserInfo<T>(string accountId) where T : class, new()
        {
            var rows = Rows(accountId, UserInfoTable);
            if (rows.Count == 0)
            {
                return null;
            }
            var info = new T();
            foreach (var property in typeof(T).GetProperties().Where(p => p.CanWrite && rows[0].ContainsKey(p.Name)))
            {
                string value = Value(rows[0], property.Name);
                Type type = property.PropertyType;
                property.SetValue(info, type == typeof(string) ? value : type == typeof(bool) ? bool.Parse(value)
                    : type == typeof(double) || type == typeof(float) ? Convert.ChangeType(double.Parse(value, CultureInfo.InvariantCulture), type)
                    : Convert.ChangeType(decimal.Truncate(decimal.Parse(value, NumberStyles.Float, CultureInfo.InvariantCulture)), type));
            }
            return info;
        }

        /// <summary>
        /// Saves the object's properties into the UserInfo row of its AccountId. Null properties keep
        /// the stored value, as the object persistence model does when it ignores nulls.
        /// </summary>
        public static void SaveUserInfo<T>(T info)
        {
            var row = InfoRow((string)typeof(T).GetProperty("AccountId").GetValue(info));
            foreach (var property in typeof(T).GetProperties().Where(p => p.CanRead))
            {
                object value = property.GetValue(info);
                if (value != null)
                {
                    row[property.Name] = value is string ? "S:" + value : value is bool ? "BOOL:" + value
                        : "N:" + (value is double ? ((double)value).ToString("R", CultureInfo.InvariantCulture) : ((IFormattable)value).ToString(null, CultureInfo.InvariantCulture));
                }
            }
            Save();
        }

        internal static List<Dictionary<string, string>> Rows(string accountId, string tableName)
        {
            if (!SortKeys.ContainsKey(tableName))
            {
                throw new ArgumentException("No user table named " + tableName);
            }
            Dictionary<string, List<Dictionary<string, string>>> tables;
            if (!Accounts.TryGetValue(accountId, out tables))
            {
                Accounts[accountId] = tables = new Dictionary<string, List<Dictionary<string, string>>>();
            }
            List<Dictionary<string, string>> rows;
            if (!tables.TryGetValue(tableName, out rows))
            {
                tables[tableName] = rows = new List<Dictionary<string, string>>();
            }
            return rows;
        }

        // The account's UserInfo row, made when missing.
        internal static Dictionary<string, string> InfoRow(string accountId)
        {
            var rows = Rows(accountId, UserInfoTable);
            if (rows.Count == 0)
            {
                rows.Add(new Dictionary<string, string> { { "AccountId", "S:" + accountId } });
            }
            return rows[0];
        }

        internal static List<string> AccountIds
        {
            get { return Accounts.Keys.ToList(); }
        }

        internal static void RemoveAccount(string accountId)
        {
            Accounts.Remove(accountId);
        }

        // The attribute's text without its type, or null.
        internal static string Value(Dictionary<string, string> row, string attribute)
        {
            string value;
            return row.TryGetValue(attribute, out value) ? value.Substring(value.IndexOf(':') + 1) : null;
        }

        // Numeric keys compare by value, so "0801000023" and "801000023" are the same id.
        internal static bool SameKey(Dictionary<string, string> row, string attribute, string key)
        {
            string value = Value(row, attribute);
            long a, b;
            return value == key || (long.TryParse(value, out a) && long.TryParse(key, out b) && a == b);
        }

        internal static bool IsToday(Dictionary<string, string> row)
        {
            return Value(row, "RewardDay") == DateTime.Now.ToString("yyyy-MM-dd");
        }

        internal static void Save()
        {
            var accounts = Accounts;
            File.WriteAllText(_loadedPath, JsonSerializer.Serialize(accounts, new JsonSerializerOptions { WriteIndented = true }));
        }

        // The records of the current persistentDataPath, read again when the path changes.
        private static Dictionary<string, Dictionary<string, List<Dictionary<string, string>>>> Accounts
        {
            get
            {
                string path = Path.Combine(Application.persistentDataPath, "aws-user-records.json");
                if (path != _loadedPath)
                {
                    _loadedPath = path;
                    _accounts = File.Exists(path) ? JsonSerializer.Deserialize<Dictionary<string, Dictionary<string, List<Dictionary<string, string>>>>>(File.ReadAllText(path))
                        : new Dictionary<string, Dictionary<string, List<Dictionary<string, string>>>>();
                }
                return _accounts;
            }
        }

        private static AttributeValue ToAttribute(string value)
        {
            string text = value.Substring(value.IndexOf(':') + 1);
            return value.StartsWith("S:") ? new AttributeValue { S = text } : value.StartsWith("N:") ? new AttributeValue { N = text } : new AttributeValue { BOOL = bool.Parse(text) };
        }
    }
}
