/*
 * Maps objects to and from nested dictionaries by reflection. convertObject walks public instance
 * fields: enums become their names, collections become lists through convertList, and other class
 * types become nested dictionaries. convertObjectFromParse reverses this, using the target field
 * types to rebuild enums, arrays, generic lists and objects from the dictionary values. Both
 * directions share findAttribute and the IsParsableAsList checks, so a field renamed or ignored on
 * one side is renamed or ignored on the other.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// Converts objects into dictionary structures and creates objects from such structures.
/// <para />
/// Public instance fields are converted. The <see cref="JsonPropertyAttribute"/> changes the name of the node in the created structure,
/// the <see cref="JsonIgnoreAttribute"/> excludes the field.
/// </summary>
public class ParseUtils
{
    /// <summary>
    /// Converts an object into a dictionary structure.
    /// Fields with the <see cref="JsonIgnoreAttribute"/> are skipped, fields with the <see cref="JsonPropertyAttribute"/> use its name.
    /// </summary>
    /// <param name="src">Object to convert</param>
    static Dictionary<string, object> convertObject(object src)
    {
        Dictionary<string, object> convert = new Dictionary<string, object>();
        Type objType = src.GetType();

        //Get all bound public fields we can parse.
        FieldInfo[] fieldInfo = objType.GetFields(BindingFlags.Instance |
                                                  BindingFlags.Public);

        //Parse them accordingly
        foreach (FieldInfo field in fieldInfo)
        {
            //If the field should be parsed.
            bool ignore = findAttribute<JsonIgnoreAttribute>(field) != null;
            if (!ignore)
            {
                //Change the name of the node if needed.
                JsonPropertyAttribute property = findAttribute<JsonPropertyAttribute>(field);
                // The JsonProperty name, when present, becomes the key, so two fields given the
                // same name overwrite each other.
                string tag = property != null ? property.PropertyName : field.Name;

                //Parse the data accordingly
                object val = field.GetValue(src);
                if (val == null)
                {
                    // A null field is still written, as a null entry under its key.
                    convert[tag] = null;
                    continue;
                }
                Type fieldType = val.GetType();
                // This check comes before the dictionary case. A Dictionary has two generic
                // arguments, so it is not treated as a list. A string is neither an array nor
                // generic, so it stays a plain value.
                if (IsParsableAsList(val))
                {
                    convert[tag] = convertList(val as System.Collections.IEnumerable);
                }
                else if (val is IDictionary)
                {
                    //Dictionaries are not supported.
                    throw new Exception("Lists not supported (yet?) in server-synced structures");
                }
                else if (fieldType.IsEnum)
                {
                    // Enums are stored by name, which Enum.Parse reads back in
                    // convertObjectFromParse.
                    convert[tag] = val.ToString();
                }
                else if (fieldType.IsValueType || fieldType == typeof(string))
                {
                    //Add it as a value, we will never have anything higher than a string.
                    convert[tag] = val;
                }
                else
                {
                    //Add to the convertable dictionary.
                    convert[tag] = convertObject(val);
                }
            }
        }

        return convert;
    }

    static T findAttribute<T>(FieldInfo field)
    {
        // Inherited attributes count too. Only the first match is returned; when there is none,
        // the result is default(T), which is null for attribute classes.
        object[] atts = field.GetCustomAttributes(typeof(T), true);
        if (atts.Length > 0)
        {
            return (T)atts[0];
        }
        return default(T);
    }

    static System.Collections.IList convertList(System.Collections.IEnumerable list)
    {
        // The element type comes from the array or from the first generic argument, so int[] and
        // List<int> both give int.
        Type listType = list.GetType();
        Type elType = null;
        try
        {
            if (listType.IsArray)
                elType = listType.GetElementType();
            else
                elType = list.GetType().GetGenericArguments()[0];
        }
        catch (Exception ex)
        {
            Debug.Log("Damn : " + ex.Message);
        }

        // Enum elements become a List<string> of their names.
        if (elType.IsEnum)
        {
            List<string> rlist = new List<string>();
            foreach (var el in list)
            {
                rlist.Add(el.ToString());
            }
            return rlist;
        }
        else if (IsParsableAsList(elType))
        {
            // Elements that are themselves lists are converted recursively into a list of lists.
            List<System.Collections.IList> nested = new List<System.Collections.IList>();
            foreach (var el in list)
            {
                nested.Add(convertList(el as System.Collections.IEnumerable));
            }
            return nested;
        }
        else if (elType.IsValueType || elType == typeof(string))
        {
            //Create the list
            Type genericListType = typeof(List<>);
            // Value and string elements are copied into a List of the same element type, so an
            // int[] comes out as a List<int>; arrays do not stay arrays here.
            genericListType = genericListType.MakeGenericType(new System.Type[] { elType });
            System.Collections.IList valList = (System.Collections.IList)Activator.CreateInstance(genericListType);
            foreach (var el in list)
            {
                valList.Add(el);
            }
            return valList;
        }
        else
        {
            // Class elements become one dictionary each.
            List<Dictionary<string, object>> lValList = new List<Dictionary<string, object>>();
            foreach (var el in list)
            {
                lValList.Add(convertObject(el));
            }
            return lValList;
        }
    }

    /// <summary>
    /// An object counts as a list if it is enumerable and is either an array or a generic type with
    /// exactly one type argument. List&lt;int&gt; and HashSet&lt;string&gt; qualify; a string or a
    /// Dictionary&lt;string,int&gt; does not.
    /// </summary>
    static bool IsParsableAsList(object obj)
    {
        if (obj is IEnumerable)
        {
            Type objType = obj.GetType();
            if (objType.IsArray)
            {
                return true;
            }
            else if (objType.IsGenericType && objType.GetGenericArguments().Length == 1)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Type-based counterpart used for element types; it looks up the non-generic IEnumerable
    /// interface by name.
    /// </summary>
    static bool IsParsableAsList(Type objType)
    {
        if (objType.IsArray)
        {
            return true;
        }
        else if (objType.GetInterface("IEnumerable") != null && objType.IsGenericType && objType.GetGenericArguments().Length == 1)
        {
            return true;
        }

        return false;
    }

    static System.Collections.IEnumerable convertListFromParse(Type listType, System.Collections.IEnumerable list)
    {
        System.Collections.IEnumerable rList = null;
        if (listType.IsArray)
        {
            // The incoming collection is cast to IList for its count, and the array is allocated
            // at that length and filled by index.
            int length = ((IList)list).Count;
            rList = Activator.CreateInstance(listType, new object[] { length }) as System.Collections.IEnumerable;
            Type elType = listType.GetElementType();

            int i = 0;
            foreach (var el in list)
            {
                ((Array)rList).SetValue(convertObjectFromParse(elType, el), i++);
            }
        }
        else if (listType.IsGenericType)
        {
            rList = Activator.CreateInstance(listType) as System.Collections.IEnumerable;
            Type elType = listType.GetGenericArguments()[0];

            // Add is found by reflection and called once per converted element. A type that is
            // neither an array nor generic yields null.
            MethodInfo m = listType.GetMethod("Add");
            foreach (var el in list)
            {
                m.Invoke(rList, new object[] { convertObjectFromParse(elType, el) });
            }
        }

        return rList;
    }

    static object convertObjectFromParse(Type fieldType, object val)
    {
        if (val == null)
        {
            return null;
        }
        // The list test looks at the incoming value, but the conversion follows the declared field
        // type, so a parsed list can fill either an array field or a generic list field.
        if (IsParsableAsList(val))
        {
            return convertListFromParse(fieldType, val as System.Collections.IEnumerable);
        }
        else if (fieldType.IsEnum)
        {
            // Enums are rebuilt from the stored name; Enum.Parse throws if the name is not a
            // member.
            return Enum.Parse(fieldType, val.ToString());
        }
        else if (fieldType.IsValueType || fieldType == typeof(string))
        {
            // Values and strings are returned as they are.
            return val;
        }

        //Create the object of the field to fill.
        object targetObj = Activator.CreateInstance(fieldType);

        FieldInfo[] infos = fieldType.GetFields(BindingFlags.Instance |
                                                      BindingFlags.Public);
        foreach (var fieldInfo in infos)
        {
            bool ignore = findAttribute<JsonIgnoreAttribute>(fieldInfo) != null;
            if (!ignore)
            {
                JsonPropertyAttribute property = findAttribute<JsonPropertyAttribute>(fieldInfo);
                string tag = property != null ? property.PropertyName : fieldInfo.Name;

                //Find the JSON node containing that.
                object match;
                // Treats val as a Dictionary<string, object>, the shape convertObject produces.
                if ((val as Dictionary<string, object>).TryGetValue(tag, out match))
                {
                    //Set the found value.
                    fieldInfo.SetValue(targetObj, convertObjectFromParse(fieldInfo.FieldType, match));
                }
            }
        }
        return targetObj;
    }
}
