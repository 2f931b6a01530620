/*
 * Saves and loads objects derived from BaseSaveObject as JSON by reflection. GetFields picks the
 * fields marked with SaveValue. GetJsonData writes each one under its lower-cased name, and
 * LoadFromJson reads each one back under the same key. JsonSaveValue and JsonGetValue choose a
 * conversion from the field's type and recurse into nested save objects, arrays, lists and
 * dictionaries. A field that fails to convert is logged and skipped, so the other fields still go
 * through.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using DalriVex.Center.SimpleJSON;
using UnityEngine;

namespace DalriVex.FlatArmy2.Character
{
/// <summary>
/// Has no members; GetFields only checks whether it is present, with inheritance of the attribute
/// allowed.
/// </summary>
public class SaveValue : System.Attribute
{
  // mark field have to save in json
}

[Serializable]
public class BaseSaveObject
{
  /// <summary>
  /// Uses the runtime type, so a subclass such as AccountInfo contributes its own marked fields.
  /// </summary>
  protected List<FieldInfo> GetFields()
  {
    var bindFlags = BindingFlags.NonPublic |
                    BindingFlags.FlattenHierarchy | BindingFlags.Public | BindingFlags.Instance;
    var fields = GetType().GetFields(bindFlags);

    return fields.Where(o => o.GetCustomAttributes(typeof(SaveValue), true).Count() > 0).ToList();
  }

  public virtual JSONObject GetJsonData()
  {
    var json = new JSONObject();

    foreach (var field in GetFields())
    {
      try
      {
        // Keys are lower-cased field names, for example Device_Id becomes "device_id", which
        // matches the lookup in LoadFromJson.
        json.Add(field.Name.ToLower(), JsonSaveValue(field, this));
      }
      catch (Exception e)
      {
        Debug.LogWarningFormat("{0} {1}", field.Name.ToLower(), field.FieldType);
        Debug.LogException(e);
      }
    }

    return json;
  }

  protected JSONNode JsonSaveValue(FieldInfo fieldInfo, object source)
  {
    return JsonSaveValue(fieldInfo.FieldType, fieldInfo.GetValue(source));
  }

  protected static JSONNode JsonSaveValue<T>(T value)
  {
    return JsonSaveValue(typeof(T), value);
  }

  /// <summary>
  /// The order of checks matters: null comes first, BaseSaveObject and RatingInfo are tested on the
  /// runtime value, and the remaining cases are tested on the declared type.
  /// </summary>
  protected static JSONNode JsonSaveValue(Type valueType, object value)
  {
    Type[] typesGenerics = valueType.GetGenericArguments();

    // A null becomes JSONNull, and JsonGetValue turns a null node back into null.
    if (value == null) return new JSONNull();

    if (value is BaseSaveObject)
    {
      var saveObject = value as BaseSaveObject;

      return saveObject.GetJsonData();
    }

    if (value is RatingInfo)
    {
      var rating = value as RatingInfo;

      // A rating is stored as one number, its Elo value; JsonGetValue rebuilds the RatingInfo from
      // that number.
      return PrimitiveToJson(rating.Elo.Value, typeof(float));
    }

    if (valueType.IsPrimitive)
    {
      return PrimitiveToJson(value, valueType);
    }
    
    if (valueType == typeof(string))
    {
      return new JSONString(value as string);
    }

    // Enums and dates are written as their ToString text and read back with Enum.Parse and
    // DateTime.Parse.
    if (valueType.IsEnum || valueType == typeof(DateTime))
    {
      return new JSONString(value.ToString());
    }

    // Protected wrappers are stored as their plain Value and rewrapped on load.
    if (valueType == typeof(ProtectedInt))
    {
      return new JSONNumber(((ProtectedInt)value).Value);
    }
    
    if (valueType == typeof(ProtectedFloat))
    {
      return new JSONNumber(((ProtectedFloat)value).Value);
    }
    
    if (valueType == typeof(ProtectedDouble))
    {
      return new JSONNumber(((ProtectedDouble)value).Value);
    }

    // Arrays and lists are written only when their elements are primitive or a BaseSaveObject
    // subclass; a string array, for example, falls through to the exception at the end.
    if (valueType.IsArray)
    {
      Type valueElementType = valueType.GetElementType();

      if (valueElementType.IsPrimitive ||
          valueElementType.IsSubclassOf(typeof(BaseSaveObject)))
      {
        JSONArray jsonArray = new JSONArray();

        foreach (var element in value as IEnumerable)
        {
          jsonArray.Add(JsonSaveValue(valueElementType, element));
        }

        return jsonArray;
      }
    }
    else if (valueType.GetInterfaces().Contains(typeof(IList)))
    {
      Type valueElementType = typesGenerics.First();

      if (valueElementType.IsPrimitive ||
          valueElementType.IsSubclassOf(typeof(BaseSaveObject)))
      {
        JSONArray jsonArray = new JSONArray();

        foreach (var element in value as IEnumerable)
        {
          jsonArray.Add(JsonSaveValue(valueElementType, element));
        }

        return jsonArray;
      }
    }
    else if (valueType.GetInterfaces().Contains(typeof(IDictionary)))
    {
      // Keys must be primitive, string or enum, because they become JSON property names through
      // ToString; values are converted using the second generic argument.
      if (typesGenerics[0].IsPrimitive || typesGenerics[0] == typeof(string) || typesGenerics[0].IsEnum)
      {
        var dictionary = value as IDictionary;
        List<object> keys = new List<object>();

        foreach (var key in dictionary.Keys)
        {
          keys.Add(key);
        }

        List<object> values = new List<object>();
        foreach (var v in dictionary.Values)
        {
          values.Add(v);
        }

        JSONObject result = new JSONObject();

        // Keys and values are paired by index, which relies on Keys and Values enumerating in the
        // same order.
        for (var i = 0; i < dictionary.Count; i++)
        {
          result[keys[i].ToString()] = JsonSaveValue(typesGenerics[1], values[i]);
        }

        return result;
      }

      throw new NotImplementedException("Dictionary key can be only simple type");
    }

    // GetJsonData catches this exception, so an unsupported field is logged and left out of the
    // JSON.
    throw new NotImplementedException("Unable convert '" + valueType + "' to json");
  }

  /// <summary>
  /// When a field fails to convert, its current value stays because SetValue is never reached.
  /// </summary>
  public virtual void LoadFromJson(JSONNode json)
  {
    var fields = GetFields();

    foreach (var field in fields)
    {
      try
      {
        var value = JsonGetValue(json[field.Name.ToLower()], field.FieldType);
        field.SetValue(this, value);
      }
      catch (Exception e)
      {
        Debug.LogWarningFormat("{0} {1}", field.Name, field.FieldType);
        Debug.LogException(e);
      }
    }
  }

  /// <summary>
  /// Mirrors JsonSaveValue, but arrays and lists of any element type are accepted here.
  /// </summary>
  protected static object JsonGetValue(JSONNode value, Type valueType)
  {
    Type[] typesGenerics = valueType.GetGenericArguments();

    if (value.IsNull) return null;

    if (valueType.IsPrimitive)
    {
      return JsonToPrimitive(value, valueType);
    }

    if (valueType == typeof(string))
    {
      return (string)value;
    }

    if (valueType.IsEnum)
    {
      return Enum.Parse(valueType, (string)value);
    }

    if (valueType == typeof(RatingInfo))
    {
      // Uses the invariant culture, so "1500.5" parses the same whatever the device locale.
      return new RatingInfo(float.Parse(value, CultureInfo.InvariantCulture));
    }

    if (valueType == typeof(DateTime))
    {
      DateTime result;
      try
      {
        result = DateTime.Parse((string)value);
      }
      catch (Exception e)
      {
        Debug.LogErrorFormat("Unable to parse value '{0}', Now {1}, UtcNow {2}", value, DateTime.Now, DateTime.UtcNow);
        Debug.LogException(e);
        // A date that can't be parsed becomes the current UTC time instead of failing the field.
        result = DateTime.UtcNow;
      }
      return result;
    }

    if (valueType == typeof(ProtectedInt))
    {
      return new ProtectedInt(value.AsInt);
    }

    if (valueType == typeof(ProtectedFloat))
    {
      return new ProtectedFloat(value.AsFloat);
    }

    if (valueType == typeof(ProtectedDouble))
    {
      return new ProtectedDouble(value.AsDouble);
    }
    
    if (valueType.IsSubclassOf(typeof(BaseSaveObject)))
    {
      // Nested save objects need a public parameterless constructor for Activator.
      var saveObject = (BaseSaveObject)Activator.CreateInstance(valueType);
      saveObject.LoadFromJson(value);
      return saveObject;
    }

    if (valueType.IsArray)
    {
        Type valueElementType = valueType.GetElementType();

        var valueArray = value.AsArray;
        var objList = Array.CreateInstance(valueElementType, valueArray.Count);
        for (int i = 0; i < valueArray.Count; i++)
      {
          objList.SetValue(JsonGetValue(valueArray[i], valueElementType), i);
        }

        return objList;
    }
    else if (valueType.GetInterfaces().Contains(typeof(IList)))
    {
      Type valueElementType = typesGenerics.First();

      var valueArray = value.AsArray;
      // The list type is created by Activator, so it needs a parameterless constructor.
      var objList = (IList)Activator.CreateInstance(valueType);
      for (int i = 0; i < valueArray.Count; i++)
      {
        objList.Add(JsonGetValue(valueArray[i], valueElementType));
      }

      return objList;
    }
    else if (valueType.GetInterfaces().Contains(typeof(IDictionary)))
    {
      var jsonObject = value.AsObject;
      IDictionary result = (IDictionary)Activator.CreateInstance(valueType);

      // Keys arrive as property-name strings and are converted to the key type, so "5" becomes 5
      // for an int key; a bad entry is logged and skipped alone.
      foreach (KeyValuePair<string, JSONNode> item in jsonObject)
      {
        try
        {
          result.Add(JsonGetValue(item.Key, typesGenerics[0]), JsonGetValue(item.Value, typesGenerics[1]));
        }
        catch (Exception e)
        {
          Debug.LogException(e);
        }
      }

      return result;
    }

    throw new NotImplementedException("Not implemented type " + valueType);
  }

  protected static object JsonToPrimitive(JSONNode node, Type primitiveType)
  {
    if (primitiveType == typeof(bool)) return node.AsBool;
    if (primitiveType == typeof(double)) return node.AsDouble;
    if (primitiveType == typeof(float)) return node.AsFloat;
    if (primitiveType == typeof(int)) return node.AsInt;
    // A long is read through AsDouble and truncated by the cast.
    if (primitiveType == typeof(long)) return (long)node.AsDouble;

    throw new NotImplementedException("Not implemented primitive type " + primitiveType);
  }

  protected static JSONNode PrimitiveToJson(object value, Type primitiveType)
  {
    if (primitiveType == typeof(bool)) return new JSONBool((bool)value);
    if (primitiveType == typeof(double)) return new JSONNumber((double)value);
    if (primitiveType == typeof(float)) return new JSONNumber((float)value);
    if (primitiveType == typeof(int)) return new JSONNumber((int)value);
    // A long is written as a JSON string of its digits, not as a number.
    if (primitiveType == typeof(long)) return new JSONString(value.ToString());

    throw new NotImplementedException("Not implemented primitive type " + primitiveType);
  }
}
}
