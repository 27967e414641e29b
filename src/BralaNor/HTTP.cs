/*
 * Wraps BestHTTP in a chained builder: the setters store URL, parameters, timeouts, allowed
 * network type and callbacks on the instance, and GET, POST or DownloadFile then checks the
 * network and sends. GET and POST first merge device and app parameters into the parameter
 * dictionary, while DownloadFile streams the body and appends it to mSavePath. Each completion
 * handler maps the request state to an HTTPCode with body text or an error text, logs it through
 * PrintLog and passes it to the finished callback. The setters must run before the send call,
 * because the send reads the fields at that moment.
 */
using UnityEngine;
using System.Collections.Generic;
using BestHTTP;
using System;

namespace BralaNor
{
    /// <summary>
    /// 强类型
    /// 通用HTTP处理类
    /// Create 创建
    /// SetUrl 设置地址
    /// SetParams 设置参数
    /// SetConnectTimeout 设置连接超时时间
    /// SetFinishedCallBack 设置HTTP请求返回回调
    /// GET 以GET方式请求
    /// POST 以POST方式请求
    /// IsDone 是否完成发送以及接受数据
    /// </summary>
    public class HTTP
    {

        // 创建HTTP对象 开发者可以使用构造函数或当前方法创建
        public static HTTP Create()
        {
            // Same as the constructor, so a chain can begin with HTTP.Create().SetUrl(...).
            return new HTTP();
        }

        // 构造函数
        public HTTP()
        {
            // The connect timeout is copied from the static default here, so changing
            // default_connect_timeout later affects only objects created afterwards; -1 in
            // mTimeout marks that SetTimeout was not called, and a default is chosen per request
            // kind at send time.
            mConnectTimeout = default_connect_timeout;
            mTimeout = -1;
            mIsDone = false;
            mAllowNetworkType = AllowNetWorkType.ALL;
        }

        // HTTP回调
        public delegate void OnHTTPFinishedDelegate(HTTPCode code, string content, string error);//(返回状态,请求返回数据,请求失败信息)

        /// <summary>
        /// progress is downloaded divided by length, so 512 of 2048 bytes gives 0.25.
        /// </summary>
        public delegate void OnHTTPTrackProgressDelegate(int downloaded, int length, double progress);//[已下载大小,总大小,进度]

        // 默认连接超时时间
        public static double default_connect_timeout = 20;//单位(秒)
        // 默认HTTP请求超时时间
        public static double default_http_timeout = 60;//单位(秒)
        // 默认文件下载超时时间
        public static double default_download_timeout = 60 * 60 * 24 * 3;//单位(秒)

        // 当前请求的地址
        private string mUrl;
        //当前请求的存储地址
        private string mSavePath;
        // 当前请求参数
        private Dictionary<string, string> mHttpParams;
        // 当前请求状态码
        private HTTPCode mHttpCode;
        // 当前请求返回消息
        private string mHttpContent;
        // 当前请求错误消息
        private string mHttpError;
        // 当前请求 连接超时时间
        private double mConnectTimeout;
        // 当前请求 超时时间
        private double mTimeout = -1;
        // 当前请求 回调
        private OnHTTPFinishedDelegate mFinishedCallBack;
        // 当前请求 跟踪回调
        private OnHTTPTrackProgressDelegate mTrackCallBack;
        // 允许访问网络类型
        private AllowNetWorkType mAllowNetworkType;
        // HTTP请求是否完成，非HTTP请求是否成功
        private bool mIsDone;

        // 是否完成
        public bool IsDone()
        {
            // Becomes true only when a finished callback is set, because every report path sets it
            // inside the callback null check; each send call first resets it to false.
            return mIsDone;
        }

        // 设置当前访问网络类型限制
        public HTTP SetAllowNetworkType(AllowNetWorkType allowType)
        {
            // Read only by IsNetworkOK at send time; any value other than ONLY_WIFI or ONLY_MOBILE
            // needs just some connection.
            mAllowNetworkType = allowType;
            return this;
        }

        // 访问地址
        public HTTP SetUrl(string url)
        {
            // POST and DownloadFile use it as given, and GET appends the query to it; new Uri
            // throws when sending if the string is null or not an absolute URI.
            mUrl = url;
            return this;
        }
        // 文件存储路径
        public HTTP SetSavePath(string savePath)
        {
            // Only DownloadFile uses this path: it deletes the file there first, then appends each
            // batch of fragments to it.
            mSavePath = savePath;
            return this;
        }

        // 设置参数
        public HTTP SetParams(Dictionary<string, string> httpParams)
        {
            // The dictionary is kept by reference, so the base parameters added at send time also
            // end up in the caller's dictionary.
            mHttpParams = httpParams;
            return this;
        }

        // 设置连接超时
        public HTTP SetConnectTimeout(double connectTimeout)
        {
            // Seconds, turned into a TimeSpan for BestHTTP's ConnectTimeout on every request kind.
            mConnectTimeout = connectTimeout;
            return this;
        }

        // 设置超时
        public HTTP SetTimeout(double timeout)
        {
            // Seconds; left at -1 it picks default_http_timeout (60) for GET and POST and
            // default_download_timeout (60*60*24*3 = 259200, three days) for DownloadFile.
            mTimeout = timeout;
            return this;
        }

        // 设置请求回调
        public HTTP SetFinishedCallBack(OnHTTPFinishedDelegate callback)
        {
            // Called once per report with the code, the body text (set only on REQUEST_OK from GET
            // or POST) and the error text.
            mFinishedCallBack = callback;
            return this;
        }

        // 设置请求回调
        public HTTP SetTrackProgressCallBack(OnHTTPTrackProgressDelegate callback)
        {
            // Only DownloadFile hooks progress, so this callback never fires for GET or POST.
            mTrackCallBack = callback;
            return this;
        }

        // 判断当前网络状态与可用状态是否匹配
        private bool IsNetworkOK()
        {
            //non network
            if (!NetworkUtil.IsConnectedNetwork())
            {
                // With no connection, NETWORK_DISCONNECTED is reported through the same path as a
                // request result, so the callback runs synchronously before the send method
                // returns.
                mHttpCode = HTTPCode.NETWORK_DISCONNECTED;
                mHttpContent = null;
                mHttpError = Localization.Get("NOT_NETWORK_CAN_USE");
                //notify view
                PrintLog();
                if (mFinishedCallBack != null)
                {
                    mFinishedCallBack(mHttpCode, mHttpContent, mHttpError);
                    mIsDone = true;
                }

                return false;
            }

            //Wifi only
            if (mAllowNetworkType == AllowNetWorkType.ONLY_WIFI)
            {
                // The general connection check above has passed, so ONLY_WIFI only has to reject a
                // mobile-data connection.
                if (!NetworkUtil.IsConnectedWIFINetwork())
                {
                    mHttpCode = HTTPCode.NETWORK_ISNOT_WIFI;
                    mHttpContent = null;
                    mHttpError = Localization.Get("NETWORK_NOT_WIFI");
                    //notify view
                    PrintLog();
                    if (mFinishedCallBack != null)
                    {
                        mFinishedCallBack(mHttpCode, mHttpContent, mHttpError);
                        mIsDone = true;
                    }

                    return false;
                }
            }

            //Mobile only
            if (mAllowNetworkType == AllowNetWorkType.ONLY_MOBILE)
            {
                // ONLY_MOBILE likewise rejects a connection that is not mobile data.
                if (!NetworkUtil.IsConnectedMobileNetwork())
                {
                    mHttpCode = HTTPCode.NETWORK_ISNOT_MOBILE;
                    mHttpContent = null;
                    mHttpError = Localization.Get("NETWORK_NOT_MOBILE");
                    //notify view
                    PrintLog();
                    if (mFinishedCallBack != null)
                    {
                        mFinishedCallBack(mHttpCode, mHttpContent, mHttpError);
                        mIsDone = true;
                    }

                    return false;
                }
            }

            // Reaching here means there is a connection and it fits mAllowNetworkType.
            return true;
        }

        //加入基本服务器数据参数
        private void AddBaseHTTPParams()
        {
            // The indexer replaces a key that is already there, so a reused object sends again
            // with the current values.
            if (mHttpParams == null)
            {
                // Created on demand, so GET can walk the parameters without a null check.
                mHttpParams = new Dictionary<string, string>();
            }

            // Each value is added only when it is known; a null source leaves the key out instead
            // of sending an empty value.
            if (Localization.language != null)
            {
                mHttpParams["lang"] = Localization.language;
            }

            if (AREyeMao.PublicCache._DeviceUUID != null)
            {
                mHttpParams["uuid"] = AREyeMao.PublicCache._DeviceUUID;
            }

            if (AREyeMao.PublicCache._AppVerName != null)
            {
                mHttpParams["app_version"] = AREyeMao.PublicCache._AppVerName;
            }

            if (AREyeMao.PublicCache._AppVerBuild != null)
            {
                mHttpParams["app_build"] = AREyeMao.PublicCache._AppVerBuild;
            }

            if (AREyeMao.PublicCache._AppVerBundle != null)
            {
                mHttpParams["app_bundle"] = AREyeMao.PublicCache._AppVerBundle;
            }

            // Android reports android; iPhone and every other platform, the editor included,
            // report ios.
            if (Application.platform == RuntimePlatform.Android)
            {
                mHttpParams["platform"] = "android";
            }
            else if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                mHttpParams["platform"] = "ios";
            }
            else
            {
                mHttpParams["platform"] = "ios";
            }

            // Screen size in pixels at send time, for example 1080x1920.
            mHttpParams["device_size"] = Screen.width + "x" + Screen.height;
        }

        //以POST形式请求地址
        public HTTP POST()
        {
            // Reset so IsDone follows this send and not an earlier one on the same object.
            mIsDone = false;
            // When the check fails, the callback has already received the reason and nothing is
            // sent, but the object is still returned for chaining.
            if (IsNetworkOK())
            {
                AddBaseHTTPParams();

                // OnRequestHTTPFinished runs when BestHTTP completes the request and writes its
                // result into this same object's fields.
                HTTPRequest request = new HTTPRequest(new Uri(mUrl), HTTPMethods.Post, OnRequestHTTPFinished);
                request.ConnectTimeout = TimeSpan.FromSeconds(mConnectTimeout);

                // -1 is the unset marker set by the constructor.
                if (mTimeout == -1)
                {
                    request.Timeout = TimeSpan.FromSeconds(default_http_timeout);
                }
                else
                {
                    request.Timeout = TimeSpan.FromSeconds(mTimeout);
                }

                // The cache is skipped so each call reaches the server.
                request.DisableCache = true;

                // Never null here after AddBaseHTTPParams; each entry becomes a form field of the
                // body.
                if (mHttpParams != null)
                {
                    foreach (KeyValuePair<string, string> entry in mHttpParams)
                    {
                        request.AddField(entry.Key, entry.Value);
                    }
                }
                // Send returns at once, and the result arrives later through
                // OnRequestHTTPFinished.
                request.Send();
            }

            return this;
        }

        //以GET形式请求地址
        public HTTP GET()
        {
            mIsDone = false;
            if (IsNetworkOK())
            {
                AddBaseHTTPParams();

                // Same setup as POST, but a GET carries no form, so the parameters go into the query
                // string of mUrl.
                string url = mUrl;
                foreach (KeyValuePair<string, string> entry in mHttpParams)
                {
                    url += (url.Contains("?") ? "&" : "?") + Uri.EscapeDataString(entry.Key) + "=" + Uri.EscapeDataString(entry.Value);
                }
                // The built url is used only here, and mUrl keeps its plain form, so PrintLog
                // shows the address without the query.
                HTTPRequest request = new HTTPRequest(new Uri(url), HTTPMethods.Get, OnRequestHTTPFinished);
                request.ConnectTimeout = TimeSpan.FromSeconds(mConnectTimeout);

                if (mTimeout == -1)
                {
                    request.Timeout = TimeSpan.FromSeconds(default_http_timeout);
                }
                else
                {
                    request.Timeout = TimeSpan.FromSeconds(mTimeout);
                }

                request.DisableCache = true;
                request.Send();
            }

            return this;
        }

        // HTTP请求回调
        private void OnRequestHTTPFinished(HTTPRequest request, HTTPResponse response)
        {
            // Maps BestHTTP's final state to an HTTPCode; a state not listed here reports nothing
            // and leaves IsDone false.
            switch (request.State)
            {
                // The request finished without any problem.
                case HTTPRequestStates.Finished:
                    // Finished means a response arrived, whatever its status code, so a server
                    // error page also reaches the callback as REQUEST_OK with its body text.
                    mHttpCode = HTTPCode.REQUEST_OK;
                    mHttpContent = response.DataAsText;
                    mHttpError = null;

                    PrintLog();
                    if (mFinishedCallBack != null)
                    {
                        mFinishedCallBack(mHttpCode, mHttpContent, mHttpError);
                        mIsDone = true;
                    }
                    break;
                // Connecting to the server is timed out.
                case HTTPRequestStates.ConnectionTimedOut:
                    // CONNECT_TIMEOUT comes from mConnectTimeout, and REQUEST_TIMEOUT below comes
                    // from the overall Timeout.
                    mHttpCode = HTTPCode.CONNECT_TIMEOUT;
                    mHttpContent = null;
                    mHttpError = Localization.Get("NETWORK_CONNECT_TIMEOUT");

                    PrintLog();
                    if (mFinishedCallBack != null)
                    {
                        mFinishedCallBack(mHttpCode, mHttpContent, mHttpError);
                        mIsDone = true;
                    }
                    break;
                // The request finished with an unexpected error. The request's Exception property may contain more info about the error.
                case HTTPRequestStates.Error:
                    mHttpCode = HTTPCode.UNKNOW_ERROR;
                    mHttpContent = null;
                    // The Error state carries the exception, so its message is passed on as it is
                    // instead of a localized text.
                    mHttpError = request.Exception.Message;

                    PrintLog();
                    if (mFinishedCallBack != null)
                    {
                        mFinishedCallBack(mHttpCode, mHttpContent, mHttpError);
                        mIsDone = true;
                    }
                    break;
                // The request didn't finish in the given time.
                case HTTPRequestStates.TimedOut:
                    mHttpCode = HTTPCode.REQUEST_TIMEOUT;
                    mHttpContent = null;
                    mHttpError = Localization.Get("NETWORK_REQUEST_TIMEOUT");

                    PrintLog();
                    if (mFinishedCallBack != null)
                    {
                        mFinishedCallBack(mHttpCode, mHttpContent, mHttpError);
                        mIsDone = true;
                    }
                    break;
                // The request aborted, initiated by the user.
                case HTTPRequestStates.Aborted:
                    mHttpCode = HTTPCode.REQUEST_ABORTED;
                    mHttpContent = null;
                    mHttpError = Localization.Get("NETWORK_REQUEST_ABORTED");

                    PrintLog();
                    if (mFinishedCallBack != null)
                    {
                        mFinishedCallBack(mHttpCode, mHttpContent, mHttpError);
                        mIsDone = true;
                    }
                    break;
            }
        }

        //下载文件
        public HTTP DownloadFile()
        {
            mIsDone = false;
            if (IsNetworkOK())
            {
                // Each batch of fragments is appended to the file, so an earlier file at this path
                // must be removed first or the new bytes would follow the old ones.
                FileUtil.FileDelete(mSavePath);

                LogUtil.Log("HTTP File Download Save Path = " + mSavePath);
                // No method is given, so BestHTTP's default GET is used and no parameters are
                // sent.
                HTTPRequest request = new HTTPRequest(new Uri(mUrl), OnRequestDownloadFileFinished);
                // Progress goes to OnDownloadProgress, which forwards it to mTrackCallBack.
                request.OnProgress = OnDownloadProgress;
                request.ConnectTimeout = TimeSpan.FromSeconds(mConnectTimeout);
                if (mTimeout == -1)
                {
                    request.Timeout = TimeSpan.FromSeconds(default_download_timeout);
                }
                else
                {
                    request.Timeout = TimeSpan.FromSeconds(mTimeout);
                }
                // Streaming hands the body over in fragments of 1 * 1024 * 1024 = 1048576 bytes
                // instead of one buffer, and this flag makes Timeout apply to the streamed
                // download as well.
                request.EnableTimoutForStreaming = true;
                request.UseStreaming = true;
                request.StreamFragmentSize = 1 * 1024 * 1024;// 1 megabyte
                request.DisableCache = true;//disable caching for now
                request.Send();
            }

            return this;
        }

        //下载文件请求回调
        private void OnRequestDownloadFileFinished(HTTPRequest request, HTTPResponse response)
        {
            // Each call appends the fragments waiting at that moment; states the switch below does
            // not list report nothing, so calls made while data is still arriving only write to
            // the file.
            try
            {
                // Nothing is written when the request failed or has no response; the state switch
                // then reports why.
                if (request.Exception == null && response != null)
                {
                    List<byte[]> fragments = response.GetStreamedFragments();

                    // Write out the downloaded data to a file:
                    using (System.IO.FileStream fs = new System.IO.FileStream(mSavePath, System.IO.FileMode.Append))
                        foreach (byte[] data in fragments)
                            fs.Write(data, 0, data.Length);

                    // Only logs here; the finished report comes from the state switch below.
                    if (response.IsStreamingFinished)
                    {
                        LogUtil.Log("Download finished!");
                    }
                }
            }
            catch
            {
                // Any exception while writing aborts the download, so no later fragment is
                // appended and no later state fires the callback, then reports UNKNOW_ERROR once.
                request.Callback = null;
                request.Abort();
                mHttpCode = HTTPCode.UNKNOW_ERROR;
                mHttpContent = null;
                mHttpError = Localization.Get("NETWORK_DOWNLOAD_ERROR");

                PrintLog();
                if (mFinishedCallBack != null)
                {
                    mFinishedCallBack(mHttpCode, mHttpContent, mHttpError);
                    mIsDone = true;
                }
                return;
            }

            // Reached only when writing succeeded; the report is chosen from the request state.
            switch (request.State)
            {
                // The request finished without any problem.
                case HTTPRequestStates.Finished :
                    //if server returned an error status
                    if (!response.IsSuccess && response.StatusCode != 200)
                    {
                        mHttpCode = HTTPCode.UNKNOW_ERROR;
                        mHttpContent = null;
                        mHttpError = "网路错误，错误码（" + response.StatusCode + "）";

                        PrintLog();
                        if (mFinishedCallBack != null)
                        {
                            mFinishedCallBack(mHttpCode, mHttpContent, mHttpError);
                            mIsDone = true;
                        }
                        return; 
                    }

                    // A download has no body text to return, because the data is in mSavePath.
                    mHttpCode = HTTPCode.REQUEST_OK;
                    mHttpContent = null;
                    mHttpError = null;

                    PrintLog();
                    if (mFinishedCallBack != null)
                    {
                        mFinishedCallBack(mHttpCode, mHttpContent, mHttpError);
                        mIsDone = true;
                    }
                    break;
                // Connecting to the server is timed out.
                case HTTPRequestStates.ConnectionTimedOut:
                    mHttpCode = HTTPCode.CONNECT_TIMEOUT;
                    mHttpContent = null;
                    mHttpError = Localization.Get("NETWORK_CONNECT_TIMEOUT");

                    PrintLog();
                    if (mFinishedCallBack != null)
                    {
                        mFinishedCallBack(mHttpCode, mHttpContent, mHttpError);
                        mIsDone = true;
                    }
                    break;
                // The request finished with an unexpected error. The request's Exception property may contain more info about the error.
                case HTTPRequestStates.Error:
                    mHttpCode = HTTPCode.UNKNOW_ERROR;
                    mHttpContent = null;
                    mHttpError = request.Exception.Message;

                    PrintLog();
                    if (mFinishedCallBack != null)
                    {
                        mFinishedCallBack(mHttpCode, mHttpContent, mHttpError);
                        mIsDone = true;
                    }
                    break;
                // The request didn't finish in the given time.
                case HTTPRequestStates.TimedOut:
                    mHttpCode = HTTPCode.REQUEST_TIMEOUT;
                    mHttpContent = null;
                    mHttpError = Localization.Get("NETWORK_REQUEST_TIMEOUT");

                    PrintLog();
                    if (mFinishedCallBack != null)
                    {
                        mFinishedCallBack(mHttpCode, mHttpContent, mHttpError);
                        mIsDone = true;
                    }
                    break;
                // The request aborted, initiated by the user.
                case HTTPRequestStates.Aborted:
                    mHttpCode = HTTPCode.REQUEST_ABORTED;
                    mHttpContent = null;
                    mHttpError = Localization.Get("NETWORK_REQUEST_ABORTED");

                    PrintLog();
                    if (mFinishedCallBack != null)
                    {
                        mFinishedCallBack(mHttpCode, mHttpContent, mHttpError);
                        mIsDone = true;
                    }
                    break;
            }
        }

        // 下载过程跟踪
        private void OnDownloadProgress(HTTPRequest request, int downloaded, int length)
        {
            if (mTrackCallBack != null)
            {
                // The fraction runs from 0 to 1, for example 3 of 4 bytes gives 0.75; the float
                // result widens to the double parameter.
                mTrackCallBack(downloaded, length, (float)downloaded / length);
            }
        }

        // 打印Log
        private void PrintLog()
        {
            // Every line goes through LogUtil.Log, so nothing appears unless logging is switched
            // on.
            LogUtil.Log("================ HTTPRequest LOG START================");
            LogUtil.Log("HTTPRequest CallBack httpURL ===>[\n" + mUrl + "\n]<===");

            if (mHttpParams != null && mHttpParams.Count > 0)
            {
                // Joins the entries as ?k1=v1&k2=v2 without escaping, for reading only, so it can
                // differ from the query GET sends; the first flag keeps & off the first pair.
                string params_str = "?";
                bool first = true;
                foreach (KeyValuePair<string, string> entry in mHttpParams)
                {
                    if (first)
                    {
                        first = false;
                    }
                    else
                    {
                        params_str += "&";
                    }
                    params_str += entry.Key + "=" + entry.Value;
                }

                LogUtil.Log("HTTPRequest CallBack httpParams ===>[\n" + params_str + "\n]<===");
            }
            else
            {
                LogUtil.Log("HTTPRequest CallBack httpParams ===>[\n" + "\n]<===");
            }

            LogUtil.Log("HTTPRequest CallBack httpCode ===>[\n" + mHttpCode + "\n]<===");
            LogUtil.Log("HTTPRequest CallBack httpContent ===>[\n" + mHttpContent + "\n]<===");
            LogUtil.Log("HTTPRequest CallBack httpError ===>[\n" + mHttpError + "\n]<===");
            LogUtil.Log("================ HTTPRequest LOG END================");
        }
    }
}
