/*
 * Converts between JSON text and objects with Newtonsoft.Json, and turns an API reply into an
 * HTTPResponseBean whose data matches the requested type T. ToBean swallows any deserialization
 * error and returns default(T). ToHTTPResponseBean builds on it: it marks success from the result
 * code, then serializes data back to text with ToJson and reads that text as T, either with a
 * primitive Parse method or with another ToBean call.
 */
using UnityEngine;
using Newtonsoft.Json;

namespace BralaNor
{
    public class JSONUtil
    {

        //将JSONString转换为对象
        public static T ToBean<T>(string json)
        {
            try
            {
                return JsonConvert.DeserializeObject<T>(json);
            }
            catch
            {

            }
            // A failed parse ends here: null for reference types, 0 or false for value types, the
            // same as a literal JSON null would give.
            return default(T);
        }

        //将JSONString转换为固定的HTTP返回对象
        public static HTTPResponseBean ToHTTPResponseBean<T>(string json)
        {
            // Any parse failure makes the bean null, and the branch below then returns a failure
            // bean with result -1.
            HTTPResponseBean bean = ToBean<HTTPResponseBean>(json);

            //null
            if (bean == null)
            {
                bean = new HTTPResponseBean();
                bean.isSuccess = false;
                bean.result = -1;
                bean.data = null;
                bean.desc = Localization.Get("NOT_HTTPRESPONE_JSON_STRING");

                LogUtil.Log("HTTPResponseBean is null");

                return bean;
            }

            // Only result 0 counts as success; with any other code, for example 1, data stays as
            // it was deserialized.
            if (bean.result == 0)
            {
                bean.isSuccess = true;
            }
            else
            {
                bean.isSuccess = false;
            }

            if (bean.isSuccess && bean.data != null)
            {
                // data holds whatever Newtonsoft built for an object-typed property, so it is
                // turned back into JSON text to be read again as T.
                string dataStr = ToJson(bean.data);

                LogUtil.Log("JSON dataStr:" + dataStr);

                if (typeof(T) == typeof(string))
                {
                    // A JSON string gives its text without quotes; other data gives its JSON text.
                    bean.data = bean.data as string ?? dataStr;
                }

                else if (typeof(T) == typeof(int))
                {
                    // These Parse calls are not caught. Non-numeric text, or a value out of range
                    // such as 70000 for ushort, throws FormatException or OverflowException to the
                    // caller. float, double and decimal parse as JSON writes them, whatever the culture.
                    bean.data = int.Parse(dataStr);
                }
                else if (typeof(T) == typeof(long))
                {
                    bean.data = long.Parse(dataStr);
                }
                else if (typeof(T) == typeof(float))
                {
                    bean.data = float.Parse(dataStr, System.Globalization.CultureInfo.InvariantCulture);
                }
                else if (typeof(T) == typeof(double))
                {
                    bean.data = double.Parse(dataStr, System.Globalization.CultureInfo.InvariantCulture);
                }
                else if (typeof(T) == typeof(decimal))
                {
                    bean.data = decimal.Parse(dataStr, System.Globalization.CultureInfo.InvariantCulture);
                }

                else if (typeof(T) == typeof(short))
                {
                    bean.data = short.Parse(dataStr);
                }
                else if (typeof(T) == typeof(ushort))
                {
                    bean.data = ushort.Parse(dataStr);
                }
                else if (typeof(T) == typeof(uint))
                {
                    bean.data = uint.Parse(dataStr);
                }
                else if (typeof(T) == typeof(ulong))
                {
                    bean.data = ulong.Parse(dataStr);
                }
                else if (typeof(T) == typeof(bool))
                {
                    // bool.Parse accepts the true and false text that JSON writes.
                    bean.data = bool.Parse(dataStr);
                }
                else
                {
                    // Any other T, such as a class, goes through ToBean; for a class a failure
                    // gives null, and the bean then becomes a failure that keeps the raw JSON text
                    // in data.
                    bean.data = ToBean<T>(dataStr);

                    //null
                    if (bean.data == null)
                    {
                        bean.isSuccess = false;
                        bean.result = -1;
                        bean.data = dataStr;
                        bean.desc = Localization.Get("NOT_HTTPRESPONE_JSON_STRING");

                        LogUtil.Log("HTTPResponseBean.data is null");
                    }
                }
            }

            // The bean is concatenated as an object, so the log shows its type name, since
            // HTTPResponseBean does not override ToString.
            LogUtil.Log("ToHTTPResponseBean = " + bean);

            return bean;
        }

        //将对象转换为JSONString
        public static string ToJson(object bean)
        {
            // Indented output, so nested objects span several lines; used both for logging and for
            // the re-read in ToHTTPResponseBean.
            return JsonConvert.SerializeObject(bean, Formatting.Indented);
        }
    }
}
