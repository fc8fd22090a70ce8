/*
 * Runs JSON HTTP calls on a new background thread per call, then hands results to the WPF UI
 * thread through Application.Current's dispatcher. Each of the three senders builds its URL from
 * GlobalData.getServerAddress plus the request's api, serializes paramDict as the JSON body and
 * reads the whole reply as text. Transport failures reach onFail as "-999998" and JSON parse
 * failures as "-999999"; when Application.Current is null no callback runs at all. The senders
 * differ in how they judge success: an errorCode pre-check, a boolean result, or a list payload.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Windows;
using Newtonsoft.Json;
using MessageBox = System.Windows.MessageBox;
namespace Updater
{
    /// <summary>
    /// 适用于 通用请求基础类
    /// </summary>
    public class HttpRequest
    {
        //定义代理
        public delegate void onRequestListSuccess<T>(List<T> result) where T : class;

        //请求成功后执行
        public delegate void onRequestSuccess<T>(T result);

        /// <summary>
        /// Receives the raw response body when sendRequestPost is called with isConvertToGeneric
        /// set and T is string.
        /// </summary>
        public delegate void onRequestStringResult(string resultStr);

        //请求失败后执行
        public delegate void onRequestFail<T>(string errorCode, string errMsg);

        //发送请求
        public static void sendRequestPost<T>(WTRequest requestInfo, onRequestSuccess<T> onSuccess, onRequestFail<T> onFail, string method = "POST", bool isConvertToGeneric = false, onRequestStringResult onStrResult = null)
        {
            //创建线程
            Thread oThreadSend = new Thread(delegate ()
            {
                //请求的URL地址
                string sRequestUrl = GlobalData.getServerAddress() + requestInfo.api;

                string sPostParamJsonStr;
                string responseString = "";

                //Api请求对象
                HttpWebRequest httpRequest = (HttpWebRequest)WebRequest.Create(sRequestUrl);
                // 15000 ms, i.e. 15 seconds, for GetRequestStream and GetResponse; a timeout
                // throws and is reported through the catch below as "-999998".
                httpRequest.Timeout = 15000;
                // Set Method and Content Headers
                httpRequest.Method = method;
                httpRequest.ContentType = "application/json";

                // A non-null ContentType on the request replaces the application/json default set
                // just above.
                if (requestInfo.ContentType != null)
                {
                    httpRequest.ContentType = requestInfo.ContentType;
                }

                string encoding = null;
                try
                {
                    // Only the exact string "POST" writes a body; for any other method paramDict
                    // is ignored and the request goes out without one.
                    if (method == "POST")
                    {
                        // paramDict is serialized as it stands; e.g. a dictionary holding id = 3
                        // becomes the body {"id":3}.
                        sPostParamJsonStr = JsonConvert.SerializeObject(requestInfo.paramDict);
                        using (var writer = new StreamWriter(httpRequest.GetRequestStream()))
                        {//Send your request:
                            writer.Write(sPostParamJsonStr); //your JSON data
                            writer.Close();
                        }
                    }

                    // GetResponse throws for network errors and non-success HTTP statuses alike,
                    // so both land in the catch below.
                    HttpWebResponse httpResponse = (HttpWebResponse)httpRequest.GetResponse();
                    // The ContentEncoding value is used as the text encoding name, falling back to
                    // UTF-8 when empty; a name Encoding.GetEncoding does not recognize throws and
                    // is reported as a network failure.
                    encoding = httpResponse.ContentEncoding;
                    if (encoding == null || encoding.Length < 1)
                    {
                        encoding = "UTF-8"; //默认编码
                    }

                    var responseReader = new StreamReader(httpResponse.GetResponseStream(), Encoding.GetEncoding(encoding));
                    responseString = responseReader.ReadToEnd();
                    httpResponse.Close();


                }
                catch (Exception ex)
                {
                    // On a transport failure onFail runs on the UI thread with the exception
                    // message appended, and the thread ends without trying to parse anything.
                    Application.Current?.Dispatcher.Invoke(delegate
                    {
                        onFail("-999998", "网络请求失败，请检查是否网络通畅\n具体错误：" + ex.Message);
                    });
                    return;
                }

                // A separate try keeps JSON problems apart from transport ones, so callers can
                // tell "-999999" from "-999998".
                try
                {
                    // Default path: the body is expected to be an envelope with errorCode,
                    // errorMsg and a result of type T.
                    if (!isConvertToGeneric)
                    {
                        // Parsing first into WTResponsePreCheck lets the status be checked before
                        // result is bound to T, so a failing reply is reported with its own
                        // errorCode and errorMsg.
                        WTResponsePreCheck preCheckInfo = JsonConvert.DeserializeObject<WTResponsePreCheck>(responseString);
                        Application.Current?.Dispatcher.Invoke(delegate
                        {


                            // A null pre-check, as JsonConvert returns for an empty body, is
                            // treated like a network failure.
                            if (preCheckInfo == null)
                            {
                                onFail("-999998", "网络请求失败，请检查是否网络通畅");
                                return;
                            }
                            // Success means errorCode equals the string "200" exactly; any other
                            // value, a missing (null) one included, goes to onFail with the
                            // server's message.
                            if (preCheckInfo.errorCode != "200")
                            {
                                onFail(preCheckInfo.errorCode, preCheckInfo.errorMsg);
                                return;
                            }


                            // This second parse runs inside the dispatcher callback; an exception
                            // here is rethrown by Dispatcher.Invoke onto the worker thread and
                            // caught by the outer handler as "-999999".
                            WTResponse<T> resObj = JsonConvert.DeserializeObject<WTResponse<T>>(responseString);
                            onSuccess(resObj.result);


                        });
                    }
                    else
                    {
                        // With isConvertToGeneric set and T being string, the raw body goes to
                        // onStrResult instead of onSuccess and is never parsed; if onStrResult is
                        // null neither callback runs.
                        if (typeof(T) == typeof(string))
                        {
                            if (Application.Current != null)
                            {

                                Application.Current.Dispatcher.Invoke(delegate
                                {
                                    if (onStrResult != null)
                                    {
                                        onStrResult(responseString);

                                    }


                                });


                            }

                            // Returning here keeps the string case from falling through to a JSON
                            // parse of the raw body.
                            return;

                        }


                        // Here the whole body is bound straight to T with no envelope or errorCode
                        // check, so any JSON that parses counts as success.
                        T resObj = JsonConvert.DeserializeObject<T>(responseString);
                        // Without a running application the parsed object is dropped and no
                        // callback runs.
                        if (Application.Current != null)
                        {
                            Application.Current.Dispatcher.Invoke(delegate
                            {
                                onSuccess(resObj);
                            });
                        }

                    }




                }
                catch (Exception ex)
                {
                    // A parse failure both calls onFail with "-999999" (message plus stack trace)
                    // and shows a message box with the same details, so the user sees it whatever
                    // onFail does.
                    Application.Current?.Dispatcher.Invoke(delegate
                    {
                        onFail("-999999", "解析Json时发生错误：" + ex.Message + ex.StackTrace);
                        MessageBox.Show("错误信息:\n" + ex.Message + "堆栈信息:\n" + ex.StackTrace);
                    });


                }



            });

            //执行请求
            oThreadSend.Start();
        }

        /// <summary>
        /// Same threading and failure codes as sendRequestPost, but always a POST with a userType
        /// header of "1", reading a WTEasyResponse whose boolean result decides the outcome;
        /// onSuccess therefore only ever receives true.
        /// </summary>
        public static void sendRequestPostForEasyResult(WTRequest requestInfo, onRequestSuccess<Boolean> onSuccess, onRequestFail<string> onFail)
        {
            //创建线程
            Thread oThreadSend = new Thread(delegate ()
            {
                string responseString = "";

                //请求的URL地址
                string sRequestUrl = GlobalData.getServerAddress() + requestInfo.api;
                // The request is created inside this try, so even an unusable URL is reported as a
                // network failure rather than escaping the thread.
                try
                {
                    //Api请求对象
                    HttpWebRequest httpRequest = (HttpWebRequest)WebRequest.Create(sRequestUrl);
                    httpRequest.Method = "POST";
                    httpRequest.ContentType = "application/json";
                    httpRequest.Headers.Add("userType", "1");

                    string sPostParamJsonStr = JsonConvert.SerializeObject(requestInfo.paramDict);
                    using (var writer = new StreamWriter(httpRequest.GetRequestStream()))
                    {//Send your request:
                        writer.Write(sPostParamJsonStr); //your JSON data
                        writer.Close();
                    }


                    HttpWebResponse httpResponse = (HttpWebResponse)httpRequest.GetResponse();
                    string encoding = httpResponse.ContentEncoding;
                    if (encoding == null || encoding.Length < 1)
                    {
                        encoding = "UTF-8"; //默认编码
                    }
                    var responseReader = new StreamReader(httpResponse.GetResponseStream(), Encoding.GetEncoding(encoding));
                    responseString = responseReader.ReadToEnd();
                    httpResponse.Close();

                }
                catch (Exception)
                {
                    Application.Current?.Dispatcher.Invoke(delegate
                    {
                        onFail("-999998", "网络请求失败，请检查是否网络通畅");
                    });

                    return;
                }

                WTEasyResponse resObj;
                try
                {
                    // Parsing happens on the worker thread, before any dispatcher call, so a parse
                    // error is reported without touching the result checks below.
                    resObj = JsonConvert.DeserializeObject<WTEasyResponse>(responseString);
                }
                catch (Exception ex)
                {
                    Application.Current?.Dispatcher.Invoke(delegate
                    {
                        onFail("-999999", "解析Json时发生错误：" + ex.Message);
                    });

                    return;
                }
                // With no running WPF application there is no dispatcher to call back on, so the
                // result is dropped.
                if (Application.Current == null)
                {
                    return;
                }
                Application.Current.Dispatcher.Invoke(delegate
                {
                    // A null object, e.g. from an empty body, is reported like a network failure.
                    if (resObj == null)
                    {
                        onFail("-999998", "网络请求失败，请检查是否网络通畅");
                        return;
                    }
                    // A false result goes to onFail with the fixed code "99999" and the server's
                    // msg, distinct from the transport and parse codes.
                    if (resObj.result)
                    {
                        onSuccess(resObj.result);
                        return;
                    }
                    onFail("99999", resObj.msg);

                });

            });

            //执行请求
            oThreadSend.Start();
        }



        //发送请求 带返回集合
        public static void sendRequestPostToGetList<T>(WTRequest requestInfo, onRequestListSuccess<T> onSuccess, onRequestFail<T> onFail, bool isOldAPIVersion = false) where T : class
        {
            //创建线程
            Thread oThreadSend = new Thread(delegate ()
            {
                //请求的URL地址
                string sRequestUrl = GlobalData.getServerAddress() + requestInfo.api;

                //Api请求对象
                HttpWebRequest httpRequest = (HttpWebRequest)WebRequest.Create(sRequestUrl);

                httpRequest.Method = "POST";
                httpRequest.ContentType = "application/json";
                httpRequest.Headers.Add("userType", "1");

                // Request creation and serialization happen before the try, so only errors from
                // sending onward are turned into "-999998".
                String jsonRequest = JsonConvert.SerializeObject(requestInfo.paramDict);


                string responseString = "";
                try
                {
                    // Closing the writer finishes the request body before GetResponse is called.
                    var writer = new StreamWriter(httpRequest.GetRequestStream());
                    writer.Write(jsonRequest);
                    writer.Close();

                    HttpWebResponse httpResponse = (HttpWebResponse)httpRequest.GetResponse();
                    string encoding = httpResponse.ContentEncoding;
                    if (encoding == null || encoding.Length < 1)
                    {
                        encoding = "UTF-8"; //默认编码
                    }
                    var responseReader = new StreamReader(httpResponse.GetResponseStream(), Encoding.GetEncoding(encoding));
                    responseString = responseReader.ReadToEnd();
                    httpResponse.Close();

                }
                catch (Exception)
                {
                    Application.Current?.Dispatcher.Invoke(delegate
                    {
                        onFail("-999998", "网络请求失败，请检查是否网络通畅");
                    });

                    return;
                }

                WTResponseListResult<T> resObj;
                try
                {
                    // One list envelope type serves both API styles; which of its fields is read
                    // is decided on the UI thread below.
                    resObj = JsonConvert.DeserializeObject<WTResponseListResult<T>>(responseString);
                }
                catch (Exception ex)
                {
                    Application.Current?.Dispatcher.Invoke(delegate
                    {
                        onFail("-999999", "解析Json时发生错误：" + ex.Message);
                    });

                    return;
                }
                if (Application.Current == null)
                {
                    return;
                }
                // Null, success and failure are all decided inside this one dispatcher call, so
                // exactly one of onSuccess or onFail runs.
                Application.Current.Dispatcher.Invoke(delegate
                {
                    if (resObj == null)
                    {
                        onFail("-999998", "网络请求失败，请检查是否网络通畅");
                        return;
                    }

                    // New-style replies signal success with isSuccess and carry the items in list;
                    // errorCode and errorMsg are passed on otherwise.
                    if (!isOldAPIVersion)
                    {
                        if (resObj.isSuccess)
                        {
                            onSuccess(resObj.list);
                            return;
                        }
                        onFail(resObj.errorCode, resObj.errorMsg);

                    }
                    else
                    {
                        // Old-style replies use the same "200" errorCode convention as
                        // sendRequestPost and carry the items in result instead of list.
                        if (resObj.errorCode == "200")
                        {
                            onSuccess(resObj.result);
                            return;
                        }
                        onFail(resObj.errorCode, resObj.errorMsg);
                    }


                });

            });

            //执行请求
            oThreadSend.Start();
        }
    }
}
