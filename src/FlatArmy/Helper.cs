/*
 * Static helpers and extension methods for the game. They cover damage-type, enum and layer-mask
 * utilities, colour and hex formatting, time-span and collection formatting, and change-only
 * setters for Transform, Renderer and GameObject. They also place objects from screen pixels
 * through an orthographic camera and supply filler words. Two pieces of static state are shared.
 * The first is words, split lazily from lorem on first use. The second is cameraMain, which
 * SetCamera must set before any ScreenToLocal or ScreenToWorld call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using Random = UnityEngine.Random;
using System.Collections;
using DalriVex.FlatArmy2;

namespace DalriVex.FlatArmy
{
    public static class Helper
    {
        /// <summary>
        /// Null until GetRandomWord or GetLoremWords first splits lorem, then reused; later changes
        /// to lorem are not picked up.
        /// </summary>
        private static List<string> words;
        private static Camera cameraMain;

        public static bool IsExplosiveDamageType(DamageTypeEnum type)
        {
            return type == DamageTypeEnum.HandGrenade || type == DamageTypeEnum.Launcher;
        }

        public static Sprite GetCurrencyIcon(CurrencyEnum type)
        {
            // The sprite path uses the enum's numeric value, so a member with value 2 loads
            // Textures/Currencies/2.
            return Resources.Load<Sprite>("Textures/Currencies/" + (int)type);
        }

        public static float GetStatBonus(Rarity rarity, int upgrade)
        {
            // Grows linearly: the rarity's base multiplier plus UpgradeMultiplier once for each
            // upgrade level.
            return ServerSettings.RarityMultiplier[rarity] + ServerSettings.UpgradeMultiplier * upgrade;
        }

        public static string ToRGBHex(Color c)
        {
            return string.Format("#{0:X2}{1:X2}{2:X2}", ToByte(c.r), ToByte(c.g), ToByte(c.b));
        }

        private static byte ToByte(float f)
        {
            // Clamping first makes out-of-range channels saturate at 00 or FF; the cast truncates,
            // so 0.5 gives 127.
            f = Mathf.Clamp01(f);
            return (byte)(f * 255);
        }

        public static Color GetRarityColor(Rarity rarity, float alpha = 1f)
        {
            switch (rarity)
            {
                case Rarity.Common:
                    // Alpha is scaled from 0..1 to a byte without clamping; only the RGB triple
                    // differs per rarity.
                    return new Color32(214, 221, 255, (byte)(alpha * 255));
                case Rarity.Uncommon:
                    return new Color32(0, 160, 255, (byte)(alpha * 255));
                case Rarity.Rare:
                    return new Color32(255, 190, 0, (byte)(alpha * 255));
                default:
                    // Any rarity other than the three listed throws.
                    throw new NotImplementedException("Error in GetRarityColor for " + rarity);
            }
        }

        public static string ToStringFull(this object obj)
        {
            var properties = obj.GetType().GetProperties();
            var fields = obj.GetType().GetFields();
            var result = new System.Text.StringBuilder();
            foreach (PropertyInfo property in properties)
            {
                // Null property or field values print as (null), so ToString is never called on
                // null.
                var value = property.GetValue(obj, null) ?? "(null)";
                result.AppendLine(property.Name + ": " + value.ToString());
            }
            foreach (FieldInfo field in fields)
            {
                var value = field.GetValue(obj) ?? "(null)";
                result.AppendLine(field.Name + ": " + value.ToString());
            }
            return result.ToString();
        }

        public static int GetLayerMask(params LayerEnum[] layers)
        {
            var result = 0;
            foreach (var layer in layers)
            {
                // Each layer sets its own bit, e.g. layers 8 and 9 give 256 | 512 = 768; no
                // arguments gives 0.
                result = result | (1 << (int)layer);
            }
            return result;
        }

        /// <summary>
        /// Moves from toward to by a fixed step and never overshoots: from 2, to 5, speed 1 gives
        /// 3; from 5, to 4.5, speed 1 clamps to 4.5.
        /// </summary>
        public static float Lerp(float from, float to, float speed)
        {
            if (from > to)
            {
                return Mathf.Clamp(from - speed, to, from);
            }
            if (from < to)
            {
                return Mathf.Clamp(from + speed, from, to);
            }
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
        /// Formats the time left until a UTC moment; a null, current or past moment gives an empty
        /// string.
        /// </summary>
        public static string CalcTimePressing(DateTime? timePressing)
        {
            if (timePressing.HasValue)
            {
                var spanLeft = (timePressing.Value.Subtract(DateTime.UtcNow));

                if (spanLeft.TotalMilliseconds > 0)
                {
                    return ToStringCustom(spanLeft);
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

        public static Vector3 ParseVector3(string text)
        {
            // Reverses Vector3ToString by splitting on '*'. Both methods use the current culture's
            // number format. Fewer than three parts throws.
            var items = text.Split(new[] { "*" }, StringSplitOptions.RemoveEmptyEntries);
            return new Vector3(float.Parse(items[0]), float.Parse(items[1]), float.Parse(items[2]));
        }

        public static string Vector3ToString(Vector3 val)
        {
            return string.Format("{0}*{1}*{2}", val.x, val.y, val.z);
        }

        public static string GetRandomWord(int id = -1)
        {
            if (words == null)
            {
                words = new List<string>(lorem.Split(new[] { " ", "," }, StringSplitOptions.RemoveEmptyEntries));
            }
            if (id < 0)
            {
                // A negative id picks a random word. Random.Range with int bounds excludes the
                // upper bound, so every index is valid.
                id = Random.Range(0, words.Count);
            }
            else
            {
                // A non-negative id wraps around, so an id equal to the word count returns the
                // first word.
                id = id % words.Count;
            }
            return words[id];
        }

        public static IEnumerable<string> GetLoremWords()
        {
            if (words == null)
            {
                words = new List<string>(lorem.Split(new[] { " ", "," }, StringSplitOptions.RemoveEmptyEntries));
            }

            // The sort is deferred, so each enumeration of the result draws fresh random keys and
            // yields a different order.
            return words.OrderBy(o =>
            {
                return Random.value;
            });
        }

        public static IEnumerable<T> GetEnumValues<T>()
        {
            var items = new List<T>();
            // T must be an enum type, or Enum.GetValues throws; the list is built eagerly.
            foreach (T item in Enum.GetValues(typeof(T)))
            {
                items.Add(item);
            }
            return items;
        }

        public static DamageTypeEnum[] GetWeaponTypes()
        {
            return new[] { DamageTypeEnum.Melee, DamageTypeEnum.Launcher, DamageTypeEnum.Rifle, DamageTypeEnum.Shotgun, DamageTypeEnum.Sniper };
        }

        public static WeaponSlotEnum[] GetActualWeaponSlots()
        {
            return new[] { WeaponSlotEnum.Melee, WeaponSlotEnum.Primary, WeaponSlotEnum.Grenade };
        }

        /// <summary>
        /// Inclusive at both ends and takes the bounds in either order: InRange(5, 10, 1) is true.
        /// </summary>
        public static bool InRange(int value, int from, int to)
        {
            if (from < to)
            {
                return value >= from && value <= to;
            }
            else
            {
                return value <= from && value >= to;
            }
        }

        public static string ToStringCustom<T>(this IEnumerable<T> items, string separator = ", ")
        {
            // Wraps each item in backticks, so [1, 2] gives `1`, `2`.
            return string.Join(separator, items.Select(o => "`" + o + "`").ToArray());
        }

        public static string ToStringCustom<T>(this IEnumerable<T> items, Func<T, string> selector, string separator = ", ")
        {
            return string.Join(separator, items.Select(o => { return string.Format("`{0}`", selector(o)); }).ToArray());
        }

        public static string ToStringCustomDict<k, v>(this IDictionary<k, v> items)
        {
            return string.Join(", ", items.Select(o => { return o.Key.ToString() + ":" + o.Value.ToString(); }).ToArray());
        }

        /// <summary>
        /// A negative span shows as zero minutes and zero seconds. Over one day it shows whole
        /// days, hours and minutes. Over one hour it puts hours in front of the minutes-seconds
        /// text. Unit words come from L._ and follow each number directly.
        /// </summary>
        public static string ToStringCustom(this TimeSpan span)
        {
            if (span.TotalSeconds < 0)
            {
                return string.Format("{0:00}{1} {2:00}{3}", 0,
                    L._("minutes"), 0, L._("seconds"));
            }

            var result = string.Format("{0:00}{1} {2:00}{3}", span.Minutes,
                L._("minutes"), span.Seconds, L._("seconds"));

            if (span.TotalDays > 1)
            {
                result = string.Format("{0}{1} {2:00}{3} {4:00}{5}", (int)span.TotalDays,
                    L._("days"), span.Hours, L._("hours"), span.Minutes, L._("minutes"));
            }
            else if (span.TotalHours > 1)
            {
                result = string.Format("{0:00}{1} {2}", span.Hours,
                    L._("hours"), result);
            }

            return result;
        }

        public static void UpdateLocalScale(this Transform obj, Vector3 value)
        {
            // Unity's Vector3 inequality uses a small tolerance, so near-identical values skip the
            // assignment entirely.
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

        public static void SetCamera(Camera camera)
        {
            cameraMain = camera;
        }

        /// <summary>
        /// The orthographic view is orthographicSize*2 world units tall, so each scale axis is that
        /// height times pixels over Screen.height. With size 5 on a 1000-px screen, a 100-px-wide
        /// rect gives x scale 10*100/1000 = 1. Position is the rect's x,y corner turned into a
        /// world point, with z replaced.
        /// </summary>
        public static void ScreenToLocal(this Transform target, Rect pos, float z = -0.99f)
        {
            var ratio = cameraMain.orthographicSize * 2;
            target.UpdateLocalScale(new Vector3(ratio * (pos.width / Screen.height), ratio * pos.height / Screen.height, ratio * pos.height / Screen.height));

            var localPos = cameraMain.ScreenToWorldPoint(new Vector3(pos.x, pos.y));
            target.UpdateLocalPosition(new Vector3(localPos.x, localPos.y, z));
        }

        public static void ScreenToLocal(this Transform target, Vector2 pos, float size, float z = -0.99f)
        {
            // Shorthand for a square rect whose side is size pixels, anchored at pos.
            target.ScreenToLocal(new Rect(pos.x, pos.y, size, size), z);
        }

        /// <summary>
        /// Same scaling as ScreenToLocal, but assigns the world position instead of the local one.
        /// </summary>
        public static void ScreenToWorld(this Transform target, Rect pos, float z = -0.99f)
        {
            var ratio = cameraMain.orthographicSize * 2;
            target.UpdateLocalScale(new Vector3(ratio * (pos.width / Screen.height), ratio * pos.height / Screen.height, ratio * pos.height / Screen.height));

            var localPos = cameraMain.ScreenToWorldPoint(new Vector3(pos.x, pos.y));
            target.UpdatePosition(new Vector3(localPos.x, localPos.y, z));
        }

        public static void UpdateEnabled(this Renderer rend, bool value)
        {
            if (value != rend.enabled)
            {
                rend.enabled = value;
            }
        }

        public static Vector2 InvertY(this Vector2 vector)
        {
            // Flips y against Screen.height to convert between bottom-left and top-left screen
            // origins.
            return new Vector2(vector.x, Screen.height - vector.y);
        }

        public static T GetRandomValue<T>(this T[] array)
        {
            if (array.Length > 0)
            {
                return array[Random.Range(0, array.Length)];
            }
            else
            {
                // An empty array yields default(T) rather than throwing.
                return default(T);
            }
        }

        public static T GetRandomValue<T>(this IEnumerable<T> collection)
        {
            // Copies the whole collection to an array on each call before picking.
            return collection.ToArray().GetRandomValue();
        }

        public static void AddNewOnly<T>(this List<T> collection, T item)
        {
            // Contains uses default equality and scans the list, so each call is linear in its
            // length.
            if (!collection.Contains(item))
            {
                collection.Add(item);
            }
        }

        /// <summary>
        /// Округление все полей
        /// </summary>
        public static Rect Round(this Rect pos)
        {
            return new Rect(
                Mathf.Floor(pos.x),
                Mathf.Floor(pos.y),
                Mathf.Floor(pos.width),
                Mathf.Floor(pos.height)
            );
        }

        public static Rect Padd(this Rect pos, float left, float top, float right, float bot)
        {
            // Insets each side by its own margin; margins larger than the rect give a negative
            // width or height.
            return new Rect(pos.x + left, pos.y + top, pos.width - left - right, pos.height - top - bot);
        }

        public static Rect Padd(this Rect pos, float padd)
        {
            return new Rect(pos.x + padd, pos.y + padd, pos.width - padd * 2, pos.height - padd * 2);
        }

        public static void UpdateActive(this GameObject go, bool value)
        {
            if (value != go.activeSelf)
            {
                go.SetActive(value);
            }
        }

        public static float Range(this System.Random rand, float from, float to)
        {
            // Gives a uniform value in [from, to); with reversed bounds, 5 and 1, the range is
            // negative and results fall in (1, 5].
            var range = to - from;
            return from + ((float)rand.NextDouble() * range);
        }

        public static DateTime ParseUTCDate(string raw)
        {
            // Invariant culture makes parsing independent of device locale; strings carrying a
            // zone or offset are converted to UTC.
            return DateTime.Parse(raw, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.AdjustToUniversal);
        }

        public static void Debug(object obj, Color color)
        {
            // Unity rich-text tags render obj large and tinted with the given colour in the
            // console.
            UnityEngine.Debug.LogFormat("<color=#{1}><size=24>{0}</size></color>", obj, RGBToHex(color));
        }

        public static void Debug(object obj)
        {
            UnityEngine.Debug.LogFormat("<color=#{1}><size=24>{0}</size></color>", obj, RGBToHex(Color.green));
        }

        private static string RGBToHex(Color color)
        {
            // Splits each channel into high and low nibbles, e.g. r 0.5 gives 127 = 7*16+15, hence
            // 7F. Unlike ToByte, this method does not clamp the channels.
            int r = (int)(color.r * 255);
            int g = (int)(color.g * 255);
            int b = (int)(color.b * 255);
            string redHigh = GetHex((int)(Mathf.Floor(r / 16f)));
            string redLow = GetHex((int)(Mathf.Round(r % 16f)));
            string greenHigh = GetHex((int)(Mathf.Floor(g / 16f)));
            string greenLow = GetHex((int)(Mathf.Round(g % 16f)));
            string blueHigh = GetHex((int)(Mathf.Floor(b / 16f)));
            string blueLow = GetHex((int)(Mathf.Round(b % 16f)));
            return redHigh + redLow + greenHigh + greenLow + blueHigh + blueLow;
        }

        private static string GetHex(int digit)
        {
            string hexDigits = "0123456789ABCDEF";
            return string.Empty + hexDigits[digit];
        }

        /// <summary>
        /// Split on spaces and commas only, so sentence periods stay attached to words such as
        /// "tristique.".
        /// </summary>
        public static string lorem = @"Praesent pulvinar eleifend felis, iaculis malesuada felis cursus tristique. Maecenas quis auctor nulla. Maecenas imperdiet, tellus vitae euismod hendrerit, tellus urna dignissim diam, a dapibus ipsum diam in leo. Vestibulum quam turpis, tristique at aliquam et, vehicula sit amet nisl. Fusce nisl sem, dapibus at malesuada ut, eleifend vitae lorem. Cras dapibus mauris velit, et tempus velit imperdiet ornare. Sed ut eros auctor, elementum velit a, mollis turpis. Maecenas dignissim a mauris vitae vestibulum. Aliquam sollicitudin leo eu odio molestie aliquam. Praesent auctor, urna vel vestibulum tempor, lorem tellus euismod urna, a facilisis orci sem quis risus. Nam accumsan neque sit amet justo faucibus, sed tristique sem aliquet. Praesent non elementum ante. Curabitur aliquet ante eros, quis hendrerit velit lacinia et. Duis id arcu risus.";
    }
}
