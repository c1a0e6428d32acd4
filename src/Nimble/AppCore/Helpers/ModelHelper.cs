/*
 * Reflection-based extension helpers that read, write, copy and compare public properties by name,
 * and turn objects or lists into string dictionaries. The readers match names case-insensitively,
 * while SetPropertyValue and the copy and compare helpers match them exactly.
 * KeyValueDictonaryHelper builds on GetPropertyValue, and ComparePropertiesWith produces
 * ObjectCompareResultModel entries that list only the properties whose values differ.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Nimble.AppCore.Helpers
{
    public static class ModelHelper
    {
        /// <summary>
        /// Finds the property on the runtime type by exact, case-sensitive name and does nothing if
        /// it is missing or read-only.
        /// </summary>
        public static void SetPropertyValue<T>(this T source, string propertyName, object value)
        {
            var prop = source.GetType().GetProperty(propertyName);
            if (prop != null && prop.CanWrite)
            {
                prop.SetValue(source, value, null);
            }
        }

        /// <summary>
        /// Lowercases both names, so "userName" matches a property named "UserName"; it returns
        /// null for a null source or when no readable property matches.
        /// </summary>
        public static object GetPropertyValue<T>(this T source, string PropertyName)
        {
            if (source != null)
            {
                var properties = source.GetType().GetProperties();
                var prop = properties
                    .Where(x => x.CanRead && x.Name.ToLower() == PropertyName.ToLower())
                    .FirstOrDefault();

                return prop?.GetValue(source, null);
            }
            return null;
        }

        /// <summary>
        /// Returns the matched property's full type name rather than its value, for example
        /// "System.Int32" for an int property, or null when nothing matches.
        /// </summary>
        public static object GetPropertyDataType<T>(this T source, string PropertyName)
        {
            if (source != null)
            {
                var properties = source.GetType().GetProperties();
                var prop = properties
                    .Where(x => x.CanRead && x.Name.ToLower() == PropertyName.ToLower())
                    .FirstOrDefault();

                return prop?.PropertyType?.FullName;
            }
            return null;
        }

        /// <summary>
        /// Properties come from the compile-time types T and TU, so members that exist only on a
        /// derived runtime type are ignored. Names must match exactly, and a name match with
        /// incompatible property types makes SetValue throw.
        /// </summary>
        public static void CopyPropertiesTo<T, TU>(this T source, TU dest)
        {
            if (source != null && dest != null)
            {
                var sourceProps = typeof(T).GetProperties().Where(x => x.CanRead).ToList();
                var destprops = typeof(TU).GetProperties().Where(x => x.CanWrite).ToList();

                foreach (var sourceProp in sourceProps)
                {
                    if (destprops.Any(x => x.Name == sourceProp.Name))
                    {
                        var p = destprops.First(x => x.Name == sourceProp.Name);
                        p.SetValue(dest, sourceProp.GetValue(source, null), null);
                    }
                }
            }
        }

        /// <summary>
        /// Returns copy of an object by copying all properties.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="source"></param>
        /// <returns></returns>
        public static T Copy<T>(this T source)
        {
            T copyTo = source;
            if (source != null)
            {
                // When the runtime type has no parameterless constructor, copyTo stays the source
                // itself, so the loop writes each property back onto the same instance and the
                // method returns the original.
                var ctor = source.GetType().GetConstructor(Type.EmptyTypes);
                if (ctor != null) copyTo = (T)ctor.Invoke(null);

                var sourceProps = typeof(T).GetProperties().Where(x => x.CanRead).ToList();
                var destprops = typeof(T).GetProperties().Where(x => x.CanWrite).ToList();

                foreach (var sourceProp in sourceProps)
                {
                    if (destprops.Any(x => x.Name == sourceProp.Name))
                    {
                        var p = destprops.First(x => x.Name == sourceProp.Name);
                        p.SetValue(copyTo, sourceProp.GetValue(source, null), null);
                    }
                }
            }
            return copyTo;
        }

        public static IDictionary<string,string> GetKeyValues<T>(this T source)
        {

            var keyValues = new Dictionary<string, string>();

            // Null values are dropped, and so is any value Convert.ToString throws on; the other
            // values become strings keyed by the exact property name.
            var properties = source.GetType().GetProperties().Where(x=>x.CanRead).ToList();

            foreach (var i in properties)
            {
                var value = i.GetValue(source,null);
                if (value == null) continue;

                var strVal = String.Empty;

                try {
                    strVal = Convert.ToString(value);
                }catch { continue; }

                var keyName = i.Name;


                keyValues.Add(keyName, strVal);

            }

            return keyValues;
        }

        /// <summary>
        /// With the default empty field names no property matches, so every key is "" and only the
        /// first item is kept. With keyField "Id" and items whose Ids are 1, 1, 2, the result has
        /// keys "1" and "2", and the value for "1" comes from the first item.
        /// </summary>
        public static Dictionary<string,string> KeyValueDictonaryHelper<T>(this List<T> source,string keyField="",string valueField="")
        {
            
            var dic = new Dictionary<string, string>();

            foreach (var m in source)
            {
                var key = Convert.ToString(m.GetPropertyValue<T>(keyField));
                if (!dic.ContainsKey(key))
                    dic.Add(key, Convert.ToString(m.GetPropertyValue<T>(valueField)));
            }

            return dic;
        }

        public static List<ObjectCompareResultModel> ComparePropertiesWith<T, TU>(this T newModel, TU oldModel)
        {
            

            var sourceProps = typeof(T).GetProperties().Where(x => x.CanRead).ToList();
            var destprops = typeof(TU).GetProperties().Where(x => x.CanRead).ToList();
            var comparedHistory = new List<ObjectCompareResultModel>();
			foreach (var newProp in sourceProps)
			{
				if (destprops.Any(x => x.Name == newProp.Name))
				{
					var oldProp = destprops.First(x => x.Name == newProp.Name);
					
					var oldValue = oldProp.GetValue(oldModel, null);
					
					var newValue = newProp.GetValue(newModel, null);

					// Values of different runtime types are skipped rather than reported, so an
					// int 5 against a long 5 yields no entry.
					if (oldValue != null && newValue != null)
					{
						if (oldValue.GetType() != newValue.GetType())
						{
							continue;
						}

						if (!oldValue.Equals(newValue))
						{
							comparedHistory.Add(new ObjectCompareResultModel
							{
								FieldName = newProp.Name,
								OldValue = oldValue,
								NewValue = newValue,
							});

						}
					}
					else if ((newValue == null && Convert.ToString(oldValue) != "") || (newValue != null && Convert.ToString(newValue) != "" && oldValue == null))
					{
						comparedHistory.Add(new ObjectCompareResultModel
						{
							FieldName = newProp.Name,
							OldValue = oldValue,
							NewValue = newValue,
						});
					}
				}
			}

            return comparedHistory;


        }

        /// <summary>
        /// Holds one changed property as its name plus its old and new values, left untyped.
        /// </summary>
        public class ObjectCompareResultModel
        {
            public string FieldName { get; set; }

            public object OldValue { get; set; }

            public object NewValue { get; set; }

        }
    }
}
