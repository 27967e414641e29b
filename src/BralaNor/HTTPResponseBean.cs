/*
 * Carries a parsed API reply: JSONUtil.ToHTTPResponseBean deserializes the JSON into it, sets
 * isSuccess when the result code is 0 and may replace data with a typed value.
 */
using UnityEngine;

namespace BralaNor
{
    /// <summary>
    /// 域名(API)HTTP访问返回的JSON字段结果
    /// </summary>
    public class HTTPResponseBean
    {

        /// <summary>
        /// 错误结果描述
        /// </summary>
        public string desc
        {
            get;
            set;
        }

        //返回通用结果码
        public int result
        {
            get;
            set;
        }

        //返回的数据
        public System.Object data
        {
            get;
            set;
        }

        //是否正确完成
        public bool isSuccess
        {
            get;
            set;
        }
    }
}
