// Stands in for Prime31's Utils: logObject prints an object, listing dictionaries and lists entry by entry.
using System.Collections;
using System.Text;
using UnityEngine;

namespace Prime31
{
    public static class Utils
    {
        public static void logObject(object obj)
        {
            Debug.Log(Describe(obj));
        }

        private static string Describe(object obj)
        {
            var text = new StringBuilder();
            if (obj is IDictionary dictionary)
            {
                text.Append("{");
                foreach (DictionaryEntry entry in dictionary)
                {
                    text.Append(" ").Append(entry.Key).Append(": ").Append(Describe(entry.Value)).Append(",");
                }
                return text.Append(" }").ToString();
            }
            if (obj is IList list)
            {
                text.Append("[");
                foreach (object item in list)
                {
                    text.Append(" ").Append(Describe(item)).Append(",");
                }
                return text.Append(" ]").ToString();
            }
            return obj == null ? "null" : obj.ToString();
        }
    }
}
