/*
 * Static helpers shared across the game: number and time formatting for display, sprite and prefab
 * loading from Unity Resources by path, fixed lists of enum values, currency conversion, and
 * extension methods that change a Transform, GameObject or Renderer only when the value actually
 * differs. GetNiceLookNumbers calls RoundLargeNumbers first, so the text never rounds up past the
 * real value. Two pieces of static state are shared: the word list is built lazily by whichever of
 * GetRandomWord or GetLoremWords runs first, and cameraMain must be set through SetCamera before
 * ScreenToLocal or ScreenToWorld is called. CalcTimePressing and the TimeSpan ToStringCustom rely
 * on L being initialized, because they fetch their unit words from it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using GameAnalyticsSDK;
using DalriVex.FlatArmy2.Stuff;
using UnityEngine;
using UnityEngine.Purchasing;

namespace DalriVex.FlatArmy2
{
    public static class Helper
    {
        /// <summary>
        /// Generates C# source text with one float property per column of a delimited header row,
        /// tagged with the raw column name; for example, "max_hp;speed" split on ";" yields a MaxHp
        /// property marked DataName("max_hp") and a Speed property marked DataName("speed").
        /// </summary>
        private static string BuildPropsFromTableHeader(string header, string delimiter)
        {
            var result = string.Empty;
            var parts = header.Split(new string[] { delimiter }, StringSplitOptions.RemoveEmptyEntries);
            foreach (var part in parts)
            {
                result += string.Format("        [DataName(\"{0}\")]\n        public float {1} {{ get; set; }}\n\n", part, ToPascalCase(part));
            }
            return result;
        }

        /// <summary>
        /// Splits on '-' and '_', upper-cases the first letter of each piece and lower-cases the
        /// rest, so "HP_bonus-max" becomes "HpBonusMax"; doubled separators produce no empty pieces
        /// because of RemoveEmptyEntries.
        /// </summary>
        public static string ToPascalCase(string s)
        {
            var parts = s.Split(new char[] { '-', '_' }, StringSplitOptions.RemoveEmptyEntries).Select(word => word.Substring(0, 1).ToUpper() + word.Substring(1).ToLower());
            return string.Concat(parts.ToArray());
        }

        public static string FormatTimeSpan(TimeSpan d)
        {
            if (d.TotalHours <= 0d)
            { return string.Format("{0:00}:{1:00}", d.Minutes, d.Seconds); }

            // Hours are printed as whole total hours, not as the hour component, so 26h 5m 0s
            // prints "26:05:00" rather than wrapping at a day.
            return string.Format("{0:00}:{1:00}:{2:00}", (int)d.TotalHours, d.Minutes, d.Seconds);
        }


        /// <summary>
        /// Picks the suffix band after rounding; for example 12,345,678 is first rounded to
        /// 12,300,000 and then printed as "12.3M", 1,234,567 becomes 1,230,000 and prints "1.23M",
        /// and 56,789 becomes 56,700 and prints "56.7K"; values below 10,000 print as plain
        /// integers.
        /// </summary>
        public static string GetNiceLookNumbers(long value)
        {
            value = RoundLargeNumbers(value);
            var builder = new StringBuilder();

            if (value >= 10000000000L )
            {
                builder.AppendFormat("{0:0.0}{1}", value / 1000000000d, "B");
            }
            else if (value >= 1000000000)
            {
                builder.AppendFormat("{0:0.00}{1}", value / 1000000000d, "B");
            }
            else if (value >= 10000000)
            {
                builder.AppendFormat("{0:0.0}{1}", value / 1000000d, "M");
            }
            else if (value >= 1000000)
            {
                builder.AppendFormat("{0:0.00}{1}", value / 1000000d, "M");
            }
            else if (value >= 10000)
            {
                builder.AppendFormat("{0:0.0}{1}", value / 1000d, "K");
            }
            else
            {
                builder.Append(value);
            }

            return builder.ToString();
        }

        /// <summary>
        /// Truncates toward zero to exactly the precision GetNiceLookNumbers prints in the same
        /// band, so the "0.0" and "0.00" formats never round up; for example 9,999,999 becomes
        /// 9,990,000 and prints "9.99M", not "10.00M"; negative values fall through unchanged
        /// because every threshold is positive.
        /// </summary>
        public static long RoundLargeNumbers(long value)
        {
            if (value >= 10000000000L)
            {
                return value / 100000000L * 100000000L;
            }
            if (value >= 1000000000)
            {
                return value / 10000000L * 10000000L;
            }
            if (value >= 10000000)
            {
                return value / 100000L * 100000L;
            }
            if (value >= 1000000)
            {
                return value / 10000L * 10000L;
            }
            if (value >= 10000)
            {
                return value / 100L * 100L;
            }
            return value;
        }

        /// <summary>
        /// Alpha in 0..1 is scaled to a byte, and Color32 converts implicitly to Color; any rarity
        /// other than the three listed throws instead of returning a fallback colour.
        /// </summary>
        public static Color GetRarityColor(Rarity rarity, float alpha = 1f)
        {
            switch (rarity)
            {
                case Rarity.Common:   return new Color32(214, 221, 255, (byte)(alpha * 255));
                case Rarity.Uncommon: return new Color32(0, 160, 255, (byte)(alpha * 255));
                case Rarity.Rare:     return new Color32(255, 190, 0, (byte)(alpha * 255));
                default:
                    throw new NotImplementedException("Error in GetRarityColor for " + rarity);
            }
        }


        /// <summary>
        /// The enum member's name forms the file name, so renaming a member breaks the lookup;
        /// Resources.Load returns null when no sprite exists at the path.
        /// </summary>
        public static Sprite GetTokenIcon(EquipPropsEnum type)
        {
            return Resources.Load<Sprite>("Textures/TokenIcons/" + type);
        }

        public static Sprite GetSlotRewardIcon()
        {
            return Resources.Load<Sprite>("Textures/reward_slot");
        }

        public static Sprite GetExpIcon()
        {
            return Resources.Load<Sprite>("Textures/reward_exp");
        }


        public static Sprite GetGlowe(string key)
        {
            return Resources.Load<Sprite>("Textures/Glow/" + key);
        }

        public static GameObject GetWeaponPrefab(string key)
        {
            return Resources.Load<GameObject>("Weapons/__prefabs/" + key);
        }
        
        /// <summary>
        /// Parsing is deferred: int.Parse runs only when the result is enumerated, so a malformed
        /// entry throws at the consumer, not here; null or empty input gives an empty sequence.
        /// </summary>
        internal static IEnumerable<int> SplitForInts(string contentValue)
        {
            if (string.IsNullOrEmpty(contentValue)) return new int[] { };
            return contentValue.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries).Select(int.Parse);
        }

        /// <summary>
        /// The enum name is passed through to the string overload, so both overloads resolve to the
        /// same WeaponStatIcons folder.
        /// </summary>
        internal static Sprite GetSkillIcon(EquipPropsEnum type)
        {
            return GetSkillIcon(type.ToString());
        }

        internal static Sprite GetSkillIcon(string key)
        {
            return Resources.Load<Sprite>("Textures/WeaponStatIcons/" + key);
        }

        public static Sprite GetWeaponIcon(string key)
        {
            return Resources.Load<Sprite>("Textures/WeaponIcons/" + key);
        }

        /// <summary>
        /// The file name is the lower-cased enum name, unlike GetTokenIcon, which keeps the enum
        /// name's original case.
        /// </summary>
        public static Sprite GetMeshIcon(DamageTypeEnum damageType)
        {
            return Resources.Load<Sprite>("Textures/GunMesh/" + damageType.ToString().ToLower());
        }

        public static Sprite GetArmorSlotIcon(ArmorSlotEnum slot)
        {
            return Resources.Load<Sprite>("Textures/ArmorSlot/" + slot.ToString().ToLower());
        }

        public static bool IsExplosiveDamageType(DamageTypeEnum type)
        {
            return type == DamageTypeEnum.HandGrenade || type == DamageTypeEnum.Launcher;
        }

        public static bool IsTeamGametype(GameTypeEnum type)
	    {
            return type == GameTypeEnum.Conquest || type == GameTypeEnum.TeamDeathmatch;
	    }

        public static Sprite GetCurrencyIcon(CurrencyEnum type)
        {
            // The path uses the enum's numeric value, not its name, so reordering or renumbering
            // CurrencyEnum changes which sprite loads.
            return Resources.Load<Sprite>("Textures/Currencies/" + (int)type);
        }

        public static Sprite GetSkillPointIcon()
        {
            return Resources.Load<Sprite>("Textures/reward_skillpoint");
        }

        internal static Sprite GetPremiumIcon()
        {
            return Resources.Load<Sprite>("Textures/ShopItems/premium_99999");
        }

        /// <summary>
        /// Each channel is clamped to 0..1 and then truncated, so 0.5 becomes 127 ("7F") and values
        /// above 1 become FF; alpha is ignored.
        /// </summary>
        public static string ToRGBHex(Color c)
        {
            return string.Format("#{0:X2}{1:X2}{2:X2}", ToByte(c.r), ToByte(c.g), ToByte(c.b));
        }

        private static byte ToByte(float f)
        {
            f = Mathf.Clamp01(f);
            return (byte)(f * 255);
        }

        /// <summary>
        /// Lists every public instance property and field through reflection, one "Name: value"
        /// line each, properties first; null values print as "(null)".
        /// </summary>
        public static string ToStringFull(this object obj)
        {
            var typeInfo = obj.GetType();
            var properties = typeInfo.GetProperties();
            var fields = typeInfo.GetFields();
            var builder = new StringBuilder();
            foreach (var p in properties)
            {
                var val = p.GetValue(obj, null) ?? "(null)";
                builder.AppendLine(p.Name + ": " + val.ToString());
            }

            foreach (var p in fields)
            {
                var val = p.GetValue(obj) ?? "(null)";
                builder.AppendLine(p.Name + ": " + val.ToString());
            }


            return builder.ToString();
        }

        /// <summary>
        /// Each layer index sets one bit, so layers 0 and 3 give 1 | 8 = 9; an empty argument list
        /// gives 0, a mask that matches nothing.
        /// </summary>
        public static int GetLayerMask(params LayerEnum[] layers)
        {
            var result = 0;
            foreach (var layer in layers)
            {
                result |= 1 << (int)layer;
            }
            return result;
        }

        /// <summary>
        /// Moves by a fixed step rather than a fraction and never overshoots: from 0.9 toward 1
        /// with speed 0.3 returns 1, and from 0 returns 0.3.
        /// </summary>
        public static float Lerp(float from, float to, float speed)
        {
            if (from > to)
                return Mathf.Clamp(from - speed, to, from);
            if (from < to)
                return Mathf.Clamp(from + speed, from, to);
            return to;
        }

        public static bool IsOnLayer(GameObject obj, LayerEnum layer)
        {
            return obj.layer == (int)layer;
        }

        public static bool IsOnLayer(RaycastHit hitInfo, LayerEnum layer)
        {
            return hitInfo.transform.gameObject.layer == (int)layer;
        }

        /// <summary>
        /// Countdown text until a UTC deadline; it is empty when there is no deadline or when the
        /// deadline has already passed.
        /// </summary>
        public static string CalcTimePressing(DateTime? timePressing)
        {
            if (timePressing.HasValue)
            {
                var span = timePressing.Value.Subtract(DateTime.UtcNow);

                if (span.TotalMilliseconds > 0)
                {
                    return ToStringCustom(span);
                }
                else
                {
                    return string.Empty;
                }
            }
            else
            {
                return string.Empty;
            }
        }
        /// <summary>
        /// Reads the "x*y*z" form that Vector3ToString writes; fewer than three non-empty parts
        /// throws IndexOutOfRangeException.
        /// </summary>
        public static Vector3 ParseVector3(string text)
        {
            var parts = text.Split(new string[] { "*" }, StringSplitOptions.RemoveEmptyEntries);
            return new Vector3(float.Parse(parts[0]), float.Parse(parts[1]), float.Parse(parts[2]));
        }

        public static string Vector3ToString(Vector3 val)
        {
            return string.Format("{0}*{1}*{2}", val.x, val.y, val.z);
        }

        public static string lorem = "Praesent pulvinar eleifend felis, iaculis malesuada felis cursus tristique. Maecenas quis auctor nulla. Maecenas imperdiet, tellus vitae euismod hendrerit, tellus urna dignissim diam, a dapibus ipsum diam in leo. Vestibulum quam turpis, tristique at aliquam et, vehicula sit amet nisl. Fusce nisl sem, dapibus at malesuada ut, eleifend vitae lorem. Cras dapibus mauris velit, et tempus velit imperdiet ornare. Sed ut eros auctor, elementum velit a, mollis turpis. Maecenas dignissim a mauris vitae vestibulum. Aliquam sollicitudin leo eu odio molestie aliquam. Praesent auctor, urna vel vestibulum tempor, lorem tellus euismod urna, a facilisis orci sem quis risus. Nam accumsan neque sit amet justo faucibus, sed tristique sem aliquet. Praesent non elementum ante. Curabitur aliquet ante eros, quis hendrerit velit lacinia et. Duis id arcu risus.";
        /// <summary>
        /// Lazily built split of lorem, shared by GetRandomWord and GetLoremWords; whichever runs
        /// first fills it.
        /// </summary>
        static List<string> words;
        /// <summary>
        /// A negative id picks a random word; a non-negative id selects a word deterministically by
        /// index.
        /// </summary>
        public static string GetRandomWord(int id = -1)
        {
            if (words == null)
            {
                words = new List<string>(lorem.Split(new string[] { " ", "," }, StringSplitOptions.RemoveEmptyEntries));
            }

            if (id < 0)
            {
                id = UnityEngine.Random.Range(0, words.Count - 1);
            }
            else
            {
                id %= (words.Count - 1);
            }

            return words[id];
        }

        /// <summary>
        /// Only the first character is upper-cased before Enum.Parse, so "rifle" matches a member
        /// named Rifle; null, empty or unknown text hits the catch and returns defaultValue.
        /// </summary>
        public static T StringToEnum<T>(string text, T defaultValue)
        {
            try
            {
                return (T)Enum.Parse(typeof(T), text.Substring(0, 1).ToUpper() + (text.Length > 1 ? text.Substring(1) : string.Empty));
            }
            catch (Exception)
            {
                return defaultValue;
            }
        }

        public static IEnumerable<string> GetLoremWords()
        {
            if (words == null)
            {
                words = new List<string>(lorem.Split(new string[] { " ", "," }, StringSplitOptions.RemoveEmptyEntries));
            }

            // OrderBy with a random key shuffles the words, and because it is deferred, each
            // enumeration produces a fresh order.
            return words.OrderBy(o => UnityEngine.Random.value);
        }

        public static IEnumerable<T> GetEnumValues<T>()
        {
            var result = new List<T>();
            foreach (var item in Enum.GetValues(typeof(T)))
            {
                result.Add((T)item);
            }
            return result;
        }

        public static CurrencyEnum[] GetCurrencies()
        {
            return new CurrencyEnum[] { CurrencyEnum.Gold, CurrencyEnum.Tags };
        }

        /// <summary>
        /// Each call returns a new array, so callers may modify their copy without affecting the
        /// next call; the same holds for the other fixed lists here.
        /// </summary>
        public static DamageTypeEnum[] GetWeaponTypes(bool skipMelee = false)
        {
            if (skipMelee)
            {
                return new DamageTypeEnum[] { DamageTypeEnum.Rifle, DamageTypeEnum.Shotgun, DamageTypeEnum.Sniper, DamageTypeEnum.Launcher };
            }
            else
            {
                return new DamageTypeEnum[] { DamageTypeEnum.Rifle, DamageTypeEnum.Shotgun, DamageTypeEnum.Sniper, DamageTypeEnum.Launcher, DamageTypeEnum.Melee };
            }
        }

        public static DamageTypeEnum GetWeaponDefaultGroup()
        {
            return DamageTypeEnum.Rifle;
        }

        public static WeaponSlotEnum[] GetActualWeaponSlots()
        {
            return new WeaponSlotEnum[] { WeaponSlotEnum.Melee, WeaponSlotEnum.Primary, WeaponSlotEnum.Grenade };
        }

        public static GameTypeEnum[] GetGameTypes()
        {
            return new GameTypeEnum[] { GameTypeEnum.Deathmatch, GameTypeEnum.Collect, GameTypeEnum.TeamDeathmatch, GameTypeEnum.Conquest };
        }

        /// <summary>
        /// With TagsForGold = 10, converting 3 Gold to Tags gives 30, and 25 Tags to Gold gives
        /// floor(2.5) = 2, discarding the remainder; any conversion involving Real throws
        /// ArgumentException, and unlisted pairs reach the NotImplementedException.
        /// </summary>
        public static int ConvertCurrency(CurrencyEnum from, CurrencyEnum to, int value)
        {
            var tagsInGold = StuffHolder.Stats.TagsForGold;

            switch (from)
            {
                case CurrencyEnum.Gold:
                    switch (to)
                    {
                        case CurrencyEnum.Tags: return value * tagsInGold;
                        case CurrencyEnum.Gold: return value;
                        case CurrencyEnum.Real: throw new ArgumentException("Convert to real forbidden");
                    }
                    break;

                case CurrencyEnum.Tags:
                    switch (to)
                    {
                        case CurrencyEnum.Tags: return value;
                        case CurrencyEnum.Gold: return Mathf.FloorToInt((float)value / tagsInGold);
                        case CurrencyEnum.Real: throw new ArgumentException("Convert to real forbidden");
                    }
                    break;

                case CurrencyEnum.Real:
                    throw new ArgumentException("Convert from real forbidden");
            }

            throw new NotImplementedException(string.Format("Convert from {0} to {1} not supported", from, to));
        }

        /// <summary>
        /// Inclusive at both ends and order-independent: InRange(5, 10, 0) and InRange(5, 0, 10)
        /// are both true.
        /// </summary>
        public static bool InRange(int value, int from, int to)
        {
            if (from < to)
                return value >= from && value <= to;
            else
                return value <= from && value >= to;
        }

        /// <summary>
        /// Each item is wrapped in backticks, so {1, 2} becomes "`1`, `2`"; the selector overload
        /// below adds no backticks.
        /// </summary>
        public static string ToStringCustom<T>(this IEnumerable<T> items, string separator = ", ")
        {
            return string.Join(separator, items.Select(o => string.Concat("`", o, "`")).ToArray());
        }

        public static string ToStringCustom<T>(this IEnumerable<T> items, Func<T, string> selector, string separator = ", ")
        {
            return string.Join(separator, items.Select(o => string.Format("{0}", selector(o))).ToArray());
        }

        public static string ToStringCustomDict<k,v>(this IDictionary<k, v> items, string separator = ", ")
        {
            return string.Join(separator, items.Select(o => string.Concat(o.Key, ":", o.Value)).ToArray());
        }

        /// <summary>
        /// Negative spans print zero minutes and seconds; 90 minutes has TotalHours 1.5, so it
        /// prints hours, minutes and seconds as "01", "30", "00", each followed by its localized
        /// unit; spans over one day switch to days, hours and minutes and drop seconds.
        /// </summary>
        public static string ToStringCustom(this TimeSpan span)
        {
            if (span.TotalSeconds < 0)
            {
                return string.Format("{0:00}{1} {2:00}{3}", 0, L._ ("minutes"), 0, L._ ("seconds"));
            }

            var text = string.Format("{0:00}{1} {2:00}{3}", span.Minutes, L._ ("minutes"), span.Seconds, L._ ("seconds"));

            if (span.TotalDays > 1)
            {
                text = string.Format("{0}{1} {2:00}{3} {4:00}{5}", (int)span.TotalDays, L._ ("days"), span.Hours, L._ ("hours"), span.Minutes, L._ ("minutes"));
            }
            else if (span.TotalHours > 1)
            {
                text = string.Format("{0:00}{1} {2}", span.Hours, L._ ("hours"), text);
            }

            return text;
        }

        /// <summary>
        /// Unity's Vector3 comparison is approximate, so a change smaller than its tolerance is not
        /// written; skipping the assignment also avoids needlessly marking the transform as
        /// changed.
        /// </summary>
        public static void UpdateLocalScale(this Transform obj, Vector3 value)
        {
            if (obj.localScale != value)
            {
                obj.localScale = value;
            }
        }

        public static void UpdateLocalPosition(this Transform obj, Vector3 value)
        {
            if (obj.localPosition != value)
            {
                obj.localPosition = value;
            }
        }

        public static void UpdatePosition(this Transform obj, Vector3 value)
        {
            if (obj.position != value)
            {
                obj.position = value;
            }
        }

        public static void UpdateActive(this GameObject go, bool value)
        {
            if (value != go.activeSelf)
            {
                go.SetActive(value);
            }
        }

        /// <summary>
        /// Set by SetCamera and read by ScreenToLocal and ScreenToWorld, which throw
        /// NullReferenceException if it is unset.
        /// </summary>
        private static Camera cameraMain;
        public static void SetCamera(Camera camera)
        {
            cameraMain = camera;
        }

        /// <summary>
        /// World units per pixel are orthographicSize * 2 / Screen.height; with orthographicSize 5
        /// and a 1000-pixel-high screen, a 100-pixel rect gets scale 1. The world point is written
        /// to localPosition, so it lands on screen only when the parent applies no offset.
        /// </summary>
        public static void ScreenToLocal(this Transform target, Rect pos, float z = -0.99f)
        {
            float orthoSize = cameraMain.orthographicSize * 2;
            target.UpdateLocalScale(new Vector3(orthoSize * (pos.width / Screen.height), orthoSize * pos.height / Screen.height, orthoSize * pos.height / Screen.height));
            var worldPoint = cameraMain.ScreenToWorldPoint(new Vector3(pos.x, pos.y));
            target.UpdateLocalPosition(new Vector3(worldPoint.x, worldPoint.y, z));
        }

        public static void ScreenToLocal(this Transform target, Vector2 pos, float size, float z = -0.99f)
        {
            target.ScreenToLocal(new Rect(pos.x, pos.y, size, size), z);
        }

        /// <summary>
        /// Same scaling as ScreenToLocal, but it writes the world position, so the parent's
        /// transform does not shift the result.
        /// </summary>
        public static void ScreenToWorld(this Transform target, Rect pos, float z = -0.99f)
        {
            float orthoSize = cameraMain.orthographicSize * 2;
            target.UpdateLocalScale(new Vector3(orthoSize * (pos.width / Screen.height), orthoSize * pos.height / Screen.height, orthoSize * pos.height / Screen.height));
            var worldPoint = cameraMain.ScreenToWorldPoint(new Vector3(pos.x, pos.y));
            target.UpdatePosition(new Vector3(worldPoint.x, worldPoint.y, z));
        }

        public static void UpdateEnabled(this Renderer rend, bool value)
        {
            if (value != rend.enabled)
            {
                rend.enabled = value;
            }
        }

        /// <summary>
        /// Flips y against the screen height, converting between bottom-up screen coordinates and
        /// top-down GUI coordinates in either direction.
        /// </summary>
        public static Vector2 InvertY(this Vector2 vector)
        {
            return new Vector2(vector.x, Screen.height - vector.y);
        }

        /// <summary>
        /// Unity's int Random.Range excludes the upper bound, so any index can be picked; an empty
        /// array returns default(T).
        /// </summary>
        public static T GetRandomValue<T>(this T[] array)
        {
            if (array.Length > 0)
            {
                return array[UnityEngine.Random.Range(0, array.Length)];
            }
            return default(T);
        }

        public static T GetRandomValue<T>(this IEnumerable<T> collection)
        {
            return collection.ToArray().GetRandomValue();
        }

        /// <summary>
        /// Null items and items already present (by Equals) are ignored; Contains scans the whole
        /// list on each call.
        /// </summary>
        public static void AddNewOnly<T>(this List<T> collection, T item)
        {
            if (item != null)
            {
                if(!collection.Contains(item))
                {
                    collection.Add(item);
                }
            }
        }

        public static Rect Round(this Rect pos)
        {
            return new Rect(Mathf.Floor(pos.x), Mathf.Floor(pos.y), Mathf.Floor(pos.width), Mathf.Floor(pos.height));
        }


        /// <summary>
        /// Shrinks the rect inward on each side; negative amounts grow it, and padding larger than
        /// the size gives a negative width or height.
        /// </summary>
        public static Rect Padd(this Rect pos, float left, float top, float right, float bot)
        {
            return new Rect(pos.x + left, pos.y + top, pos.width - (left) - right, pos.height - (top) - bot);
        }

        public static Rect Padd(this Rect pos, float padd)
        {
            return new Rect(pos.x + padd, pos.y + padd, pos.width - (padd * 2), pos.height - (padd * 2));
        }

        /// <summary>
        /// NextDouble is in [0, 1), so the result lies in [from, to); when to &lt; from it lies
        /// between them going downward.
        /// </summary>
        public static float Range(this System.Random rand, float from, float to)
        {
            float range = to - from;
            return from + (float)rand.NextDouble() * range;
        }

        /// <summary>
        /// Parses with the invariant culture, and a string carrying a time zone offset is converted
        /// to UTC.
        /// </summary>
        public static DateTime ParseUTCDate(string raw)
        {
            return DateTime.Parse(raw, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.AdjustToUniversal);
        }

        /// <summary>
        /// Writes to the Unity console using rich-text colour and size tags; the one-argument
        /// overload uses green.
        /// </summary>
        public static void Debug(object obj, Color color)
        {
            UnityEngine.Debug.LogFormat("<color=#{1}><size=24>{0}</size></color>", obj, RGBToHex(color));
        }

        public static void Debug(object obj)
        {
            UnityEngine.Debug.LogFormat("<color=#{1}><size=24>{0}</size></color>", obj, RGBToHex(Color.green));
        }

      

        #region Color
        /// <summary>
        /// Builds six hex digits from integer division and remainder by 16; alpha is ignored, and
        /// only the Debug methods use it.
        /// </summary>
        private static string RGBToHex(Color color)
        {
            int red = (int)(color.r * 255);
            int green = (int)(color.g * 255);
            int blue = (int)(color.b * 255);

            string r1 = GetHex((int)Mathf.Floor(red / 16));
            string r2 = GetHex((int)Mathf.Round(red % 16));
            string g1 = GetHex((int)Mathf.Floor(green / 16));
            string g2 = GetHex((int)Mathf.Round(green % 16));
            string b1 = GetHex((int)Mathf.Floor(blue / 16));
            string b2 = GetHex((int)Mathf.Round(blue % 16));

            return r1 + r2 + g1 + g2 + b1 + b2;
        }

        /// <summary>
        /// d must be 0 to 15, because it indexes the 16-character digit string.
        /// </summary>
        static string GetHex(int d)
        {
            string hexString = "0123456789ABCDEF";
            return string.Empty + hexString[d];
        }
        #endregion
    }
}
