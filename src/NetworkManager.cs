/*
 * Sends the app's REST calls from one scene object, reached through the static inst, and hands
 * each parsed reply to a delegate supplied by the caller. Each public entry point either starts a
 * GET coroutine directly, or first serializes its payload with Json.NET into a private string
 * field that the matching coroutine uploads as a raw JSON body. A 200 sign-in stores the bearer
 * token in currentToken, and the credentials are kept in AdminID and AdminPW. The worker, company
 * and attendance requests send that token. On a 401 they sign in again with the stored credentials
 * and ask the current scene state to repeat its request. Every other branch turns the reply into a
 * result object, carrying the server's parsed body or a local code, and passes it to the callback.
 */
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using Alchera;
using Newtonsoft.Json;

/// <summary>
/// Must live on an active GameObject in the scene. inst is only assigned in Awake, and every
/// request runs as a coroutine of this MonoBehaviour, so deactivating or destroying its GameObject
/// stops any request still in flight and its callback never runs.
/// </summary>
public class NetworkManager : MonoBehaviour
{
    /// <summary>
    /// Every callback type takes its result by ref, so handlers must be written as explicit (ref T
    /// x) =&gt; lambdas, as the 401 re-login paths below do. Each coroutine passes its own local
    /// result variable.
    /// </summary>
    public delegate void GETCompanyListFunc(ref GET_CompanyList json);
    public delegate void GetRegionListFunc(ref RegionListResult result);
    public delegate void GetWorkerFunc(ref WorkerResult json);
    public delegate void GetWorkerListFunc(ref WorkerListResult json);
    public delegate void POSTAdminUserLoginFunc(ref AdminLoginResult json);
    public delegate void POSTCompanyFunc(ref Result json);
    public delegate void POSTDeviceInfoFunc(ref ApiUrlResult json);
    public delegate void POSTWorkerInfoFunc(ref Result json);
    /// <summary>
    /// Called with result true and the parsed activation on a 200. On any other code, result is
    /// false, json is a fresh LicenseActivationsResult, and failedJson holds the licence server's
    /// reply body parsed as CryptlexResult.
    /// </summary>
    public delegate void PostLicenseActivationsFunc(ref bool result, ref LicenseActivationsResult json, ref CryptlexResult failedJson);
    public delegate void PostWorkerAttendFunc(ref WorkerAttendResult json);
    public delegate void PutWorkerInfoFunc(ref Result json);

    /// <summary>
    /// Assigned in Awake. Each Awake overwrites it, so if several instances exist, the one that
    /// woke last is the one other code reaches. It is unset until the first Awake has run.
    /// </summary>
    public static NetworkManager inst;

    [SerializeField]
    private string _QAServer = "http://qa-server.example/api";

    [SerializeField]
    private string deviceManagerURL = "https://device-manager.example";

    [SerializeField]
    private string licenseServerURL = "https://api.cryptlex.com/v3";

    [SerializeField]
    private bool useQAServer = false;

    /// <summary>
    /// Base for the sign-in, worker, company and attendance endpoints. Paths are appended as-is,
    /// for example URL + "/worker/" + 7 gives ".../api/worker/7".
    /// </summary>
    public string URL = "https://api-server.example/api";

    public string licenseKey;
    public string productID;

    /// <summary>
    /// Filled by every sign-in attempt and read back by each 401 handler to sign in again. The
    /// default failure branches of sign-in and of the device-info post set both to empty strings,
    /// so a re-login after such a failure sends empty credentials.
    /// </summary>
    public string AdminID;
    public string AdminPW;

    /// <summary>
    /// Each field holds the JSON built by a public method until its coroutine wraps it in an upload
    /// handler. There is one field per endpoint, so a call to one endpoint never replaces the body
    /// of another.
    /// </summary>
    private string LicenseActivationsString = "";
    private string DeviceInfoString = "";
    private string newWorkerString = "";
    private string updateWorkerString = "";
    private string newAdminString = "";
    private string AttendWorkerString = "";
    private string newCompanyString = "";

    /// <summary>
    /// Bearer token from the most recent 200 sign-in, read when each authorised request is built.
    /// It starts empty, so a request made before any sign-in sends the header "Bearer " with
    /// nothing after it.
    /// </summary>
    public string currentToken = "";
    /// <summary>
    /// Set only by a 200 reply from the licence activation request, taken from its activationToken
    /// field.
    /// </summary>
    public string currentActivationToken = "";

    /// <summary>
    /// Read-only views of the inspector-set QA fields, for use by other classes.
    /// </summary>
    public bool UseQAServer { get { return useQAServer; } }
    public string QAServer { get { return _QAServer; } }

    private void Awake()
    {
        inst = this;
    }

    /// <summary>
    /// Returns at once. The callback runs from the coroutine after the request completes, normally
    /// on a later frame.
    /// </summary>
    public void GetRegionList(GetRegionListFunc callback)
    {
        StartCoroutine(_GetRegionList(callback));
    }

    /// <summary>
    /// Unlike the other senders, the payload is passed by value. StartCoroutine runs the coroutine
    /// up to its first yield immediately, so the body bytes are copied from
    /// LicenseActivationsString before this method returns.
    /// </summary>
    public void PostLicenseActivations(POST_LicenseActivations licenseActivationsData, PostLicenseActivationsFunc callback)
    {
        LicenseActivationsString = "";
        LicenseActivationsString = JsonConvert.SerializeObject(licenseActivationsData);

        StartCoroutine(_PostLicenseActivations(callback));
    }

    /// <summary>
    /// Sends the serialized device info to the device manager's /url endpoint. The outcome arrives
    /// through callback as an ApiUrlResult.
    /// </summary>
    private void PostDeviceInfo(ref POST_DeviceInfo deviceInfo, POSTDeviceInfoFunc callback)
    {
        DeviceInfoString = "";
        DeviceInfoString = JsonConvert.SerializeObject(deviceInfo);

        StartCoroutine(_PostDeviceInfo(callback));
    }

    /// <summary>
    /// The credentials are stored before the request is sent, so a 401 reply keeps them for later
    /// retries. Only the default failure branch of _PostAdminLogin clears them again.
    /// </summary>
    public void PostAdminUserLogin(ref Post_AdminUser admin, POSTAdminUserLoginFunc callback)
    {
        AdminID = admin.username;
        AdminPW = admin.password;

        newAdminString = "";

        newAdminString = JsonConvert.SerializeObject(admin);

        StartCoroutine(_PostAdminLogin(callback));
    }


    /// <summary>
    /// listType is sent as the type query value and is captured for the retry. The retry hands it
    /// back to WorkerSelectState.GetWorkerList after a 401 and a successful re-login.
    /// </summary>
    public void GetWorkerList(int listType, GetWorkerListFunc callback)
    {
        StartCoroutine(_GetWorkerList(listType, callback));
    }
    public void GetCompanyList(GETCompanyListFunc callback)
    {
        StartCoroutine(_GetCompanyList(callback));
    }

    /// <summary>
    /// worker_id becomes the last path segment, and the same id is passed back to
    /// RegisterInfoState.GetWorker if a 401 forces a re-login.
    /// </summary>
    public void GetWorker(int worker_id, GetWorkerFunc callback)
    {
        StartCoroutine(_GetWorker(worker_id, callback));
    }


    /// <summary>
    /// The serialized worker is posted to /worker. A 401 reply makes
    /// CreateWorkerState.CreateWorkerInfo run again after re-login, rather than calling this
    /// callback.
    /// </summary>
    public void PostWorkerInfo(ref POST_WorkerInfo newWorker, POSTWorkerInfoFunc callback)
    {
        newWorkerString = "";

        newWorkerString = JsonConvert.SerializeObject(newWorker);

        StartCoroutine(_PostEnrollWorker(callback));
    }


    /// <summary>
    /// The update goes to the same /worker path as creation but with PUT. Both the JSON and a
    /// marker line are logged before sending.
    /// </summary>
    public void PutWorkerInfo(ref PUT_WorkerInfo updateWorker, PutWorkerInfoFunc callback)
    {
        updateWorkerString = "";

        updateWorkerString = JsonConvert.SerializeObject(updateWorker);
        print("UPDATE WORKER STRING");
        print(updateWorkerString);
        StartCoroutine(_PutEnrollWorker(callback));
    }
    /// <summary>
    /// Posts the serialized company to /company. On a 401, AddDepartmentState.RegisterCompany is
    /// re-run after a successful sign-in.
    /// </summary>
    public void PostCompany(ref POST_Company company, POSTCompanyFunc callback)
    {
        newCompanyString = "";

        newCompanyString = JsonConvert.SerializeObject(company);
        print(newCompanyString);
        StartCoroutine(_PostCompany(callback));
    }

    /// <summary>
    /// Overwrites AttendWorkerString directly. The coroutine reads it before its first yield, so
    /// the body sent is the one serialized here.
    /// </summary>
    public void PostWorkerAttend(ref POST_WorkerAttend worker, PostWorkerAttendFunc callback)
    {
        AttendWorkerString = JsonConvert.SerializeObject(worker);
        StartCoroutine(_PostWorkerAttend(callback));
    }
    /// <summary>
    /// Fetches the company list from the device manager, not from URL. This request uses both the
    /// bearer token and the API key header, and has no 401 re-login branch.
    /// </summary>
    private IEnumerator _GetRegionList(GetRegionListFunc callback)
    {
        // The using block disposes the request when the coroutine leaves it. The callback runs
        // inside the block, so handlers get parsed objects and never the request itself.
        using (UnityWebRequest www = UnityWebRequest.Get(deviceManagerURL + "/company/list"))
        {
            www.SetRequestHeader("Authorization", "Bearer " + currentToken);
            www.SetRequestHeader("x-api-key", "YOUR_DEVICE_MANAGER_API_KEY");
            UnityWebRequestAsyncOperation request = www.SendWebRequest();

            // Polls once per frame until the request completes, logging progress each time.
            // Progress goes from 0 to 1 as the transfer runs.
            while (!request.isDone)
            {
                print(string.Format("processing.. {0}", request.progress));
                yield return null;
            }
            print(string.Format("httpError: {0},networkError: {1} ", www.isHttpError, www.isNetworkError));
            print(www.downloadHandler.text);
            print("responseCode : " + www.responseCode);

            // Stays a default RegionListResult for codes other than 200, 400 and 500, for example
            // 404, or 0 after a network failure. In those cases the callback receives an object
            // with nothing parsed into it.
            RegionListResult nothing = new RegionListResult();


            // 400 and 500 replies are parsed exactly like 200. Callers tell success from failure
            // by the parsed content, not by which branch ran.
            switch (www.responseCode)
            {
                case 200:
                    nothing = JsonConvert.DeserializeObject<RegionListResult>(www.downloadHandler.text);
                    callback(ref nothing);
                    break;

                case 400:
                    nothing = JsonConvert.DeserializeObject<RegionListResult>(www.downloadHandler.text);
                    callback(ref nothing);
                    break;


                case 500:
                    nothing = JsonConvert.DeserializeObject<RegionListResult>(www.downloadHandler.text);
                    callback(ref nothing);
                    break;

                default:
                    callback(ref nothing);
                    break;
            }

            yield break;

        }

    }



    /// <summary>
    /// Uploads LicenseActivationsString as JSON and reports through a callback that receives three
    /// refs. The 200 branch is the only place in this class that sets currentActivationToken.
    /// </summary>
    private IEnumerator _PostLicenseActivations(PostLicenseActivationsFunc callback)
    {

        // The request goes to the licence server's activations endpoint, not to URL or
        // deviceManagerURL. It sends no Authorization header.
        using (UnityWebRequest www = UnityWebRequest.Post(licenseServerURL + "/activations", "POST"))
        {

            // The "POST" argument above only seeds a form body. Replacing uploadHandler with uh
            // makes the UTF-8 JSON the body that is actually sent, with content type
            // application/json.
            UploadHandlerRaw uh = new UploadHandlerRaw(System.Text.Encoding.UTF8.GetBytes(LicenseActivationsString));
            uh.contentType = "application/json";
            www.uploadHandler = uh;
            UnityWebRequestAsyncOperation request = www.SendWebRequest();

            while (!request.isDone)
            {
                print(string.Format("processing.. {0}", request.progress));
                yield return null;
            }
            print(string.Format("LicenseActivations httpError: {0}, networkError: {1} ", www.isHttpError, www.isNetworkError));
            print(www.downloadHandler.text);
            print("responseCode : " + www.responseCode);

            // Both result objects exist before the switch. Each branch therefore passes one parsed
            // object and one default object, and callers pick which one to read from the bool.
            LicenseActivationsResult nothing = new LicenseActivationsResult();
            CryptlexResult failedJson = new CryptlexResult();

            switch (www.responseCode)
            {
                case 200:
                    {
                        bool retson = true;
                        nothing = JsonConvert.DeserializeObject<LicenseActivationsResult>(www.downloadHandler.text);
                        // Stored before the callback runs, so the callback can already read
                        // currentActivationToken.
                        currentActivationToken = nothing.activationToken;

                        callback(ref retson, ref nothing, ref failedJson);
                    }
                    break;

                // Every non-200 code counts as failure, including other 2xx codes and a network
                // failure with no body. The body is then parsed as the licence server's error
                // shape.
                default:
                    {
                        bool retson = false;
                        failedJson = JsonConvert.DeserializeObject<CryptlexResult>(www.downloadHandler.text);
                        callback(ref retson, ref nothing, ref failedJson);
                        break;
                    }
            }
        }
        yield break;
    }

    /// <summary>
    /// Posts device information to the device manager with the API key and no bearer token. Its
    /// default branch also resets the sign-in state, so a failure here affects later authorised
    /// requests.
    /// </summary>
    private IEnumerator _PostDeviceInfo(POSTDeviceInfoFunc callback)
    {


        using (UnityWebRequest www = UnityWebRequest.Post(deviceManagerURL + "/url", "POST"))
        {
            
            UploadHandlerRaw uh = new UploadHandlerRaw(System.Text.Encoding.UTF8.GetBytes(DeviceInfoString));
            uh.contentType = "application/json";
            www.SetRequestHeader("x-api-key", "YOUR_DEVICE_MANAGER_API_KEY");
            www.uploadHandler = uh;

            UnityWebRequestAsyncOperation request = www.SendWebRequest();

            while (!request.isDone)
            {
                print(string.Format("processing.. {0}", request.progress));
                // Waits 0.1 seconds between completion checks, so progress is logged at most about
                // ten times a second instead of every frame.
                yield return new WaitForSeconds(0.1f);
            }
            print(string.Format("Login httpError: {0}, networkError: {1} ", www.isHttpError, www.isNetworkError));
            print(www.downloadHandler.text);
            print("responseCode : " + www.responseCode);

            ApiUrlResult nothing = new ApiUrlResult();


            switch (www.responseCode)
            {
                case 200:
                    nothing = JsonConvert.DeserializeObject<ApiUrlResult>(www.downloadHandler.text);
                    callback(ref nothing);
                    break;
              
                // Clears the credentials and the token the same way a failed sign-in does. Later
                // authorised requests then send an empty bearer, and a 401 re-login sends empty
                // credentials.
                default:
                    AdminID = "";
                    AdminPW = "";
                    currentToken = "";
                    // The code is picked in order. An HTTP error (any code of 400 or more, for
                    // example 404) gives 888. A network error gives 400. Anything else, such as
                    // 204, keeps the real response code.
                    if (www.isHttpError)
                    {
                        nothing.statusCode = 888;
                    }
                    else if (www.isNetworkError)
                    {
                        nothing.statusCode = 400;
                    }
                    else
                    {
                        nothing.statusCode = (int)www.responseCode;

                    }
                    callback(ref nothing);


                    break;
            }
        }
        yield break;
    }

    /// <summary>
    /// Signs in at URL/sign-in with the stored body and no Authorization header. This is the
    /// request that every 401 handler in this class re-issues through PostAdminUserLogin.
    /// </summary>
    private IEnumerator _PostAdminLogin(POSTAdminUserLoginFunc callback)
    {


        using (UnityWebRequest www = UnityWebRequest.Post(URL + "/sign-in", "POST"))
        {
            
            UploadHandlerRaw uh = new UploadHandlerRaw(System.Text.Encoding.UTF8.GetBytes(newAdminString));
            uh.contentType = "application/json";
            www.uploadHandler = uh;

            UnityWebRequestAsyncOperation request = www.SendWebRequest();

            while (!request.isDone)
            {
                print(string.Format("processing.. {0}", request.progress));
                yield return new WaitForSeconds(0.1f);
            }
            // The reply body, which holds the token on a 200, is not printed here, unlike in the
            // other requests.
            print(string.Format("Login httpError: {0}, networkError: {1} ", www.isHttpError, www.isNetworkError));
            print("responseCode : " + www.responseCode);

            AdminLoginResult nothing = new AdminLoginResult();


            switch (www.responseCode)
            {
                case 200:
                    nothing = JsonConvert.DeserializeObject<AdminLoginResult>(www.downloadHandler.text);

                    // The token is saved before the callback. The re-login lambdas re-issue their
                    // request from the 200 case, and rely on currentToken already holding the new
                    // token.
                    currentToken = nothing.token;

                    callback(ref nothing);
                    break;
                // Rejected credentials are reported with code 401 and the raw body in expire.
                // Neither the stored credentials nor currentToken are changed in this branch.
                case 401:
                    nothing.code = 401;
                    nothing.expire = www.downloadHandler.text;

                    callback(ref nothing);
                    break;
                // For any other outcome the session is reset before code and expire are chosen.
                // For example, a 403 sets isHttpError, giving code 888 and the fixed text, while a
                // network failure gives 400 with "Connection refused".
                default:
                    AdminID = "";
                    AdminPW = "";
                    currentToken = "";
                    if (www.isHttpError)
                    {
                        nothing.code = 888;
                        nothing.expire = "Unknown Login http Error\n";
                    }
                    else if (www.isNetworkError)
                    {
                        nothing.code = 400;
                        nothing.expire = "Connection refused\n";

                    }
                    else
                    {
                        // This branch is reached only when neither error flag is set and the code
                        // is neither 200 nor 401, for example 204. The real code and body are
                        // passed through as they are.
                        nothing.code = (int)www.responseCode;
                        nothing.expire = www.downloadHandler.text;

                    }
                    callback(ref nothing);


                    break;
            }
        }
        yield break;
    }


    /// <summary>
    /// Fetches one worker by id with the bearer token. On a 401 it retries through
    /// RegisterInfoState instead of calling callback.
    /// </summary>
    private IEnumerator _GetWorker(int workerId, GetWorkerFunc callback)
    {
        // For example, workerId 15 requests URL + "/worker/15". The URL is printed before sending.
        var url = URL + "/worker/" + workerId.ToString();

        print(url);

        using (UnityWebRequest www = UnityWebRequest.Get(url))
        {
            www.SetRequestHeader("Authorization", "Bearer " + currentToken);
            UnityWebRequestAsyncOperation request = www.SendWebRequest();

            while (!request.isDone)
            {
                print(string.Format("processing.. {0}", request.progress));
                yield return null;
            }
            print(string.Format("httpError: {0},networkError: {1} ", www.isHttpError, www.isNetworkError));
            print(www.downloadHandler.text);
            print("responseCode : " + www.responseCode);

            WorkerResult nothing = new WorkerResult();
            switch (www.responseCode)
            {
                case 200:
                    nothing = JsonConvert.DeserializeObject<WorkerResult>(www.downloadHandler.text);

                    print("JSON : " + nothing.result.code);
                    callback(ref nothing);
                    break;
                case 400:
                    nothing = JsonConvert.DeserializeObject<WorkerResult>(www.downloadHandler.text);
                    callback(ref nothing);
                    break;
                // Token expiry is handled here and not by the caller. This branch signs in again
                // with the stored credentials and never invokes callback itself.
                case 401:

                    Debug.LogWarning("Token expired. reconnecting...");
                    var login = new Post_AdminUser(AdminID, AdminPW);
                    // Requires FaceSceneBehavior's current state to be a RegisterInfoState when
                    // the 401 arrives. Error and ErrorMsgbody are captured now, so the lambda
                    // updates this panel even if the state changes before sign-in finishes.
                    var Error = ((FaceSceneBehavior.inst.currentState as RegisterInfoState).Error);
                    var ErrorMsgbody = ((FaceSceneBehavior.inst.currentState as RegisterInfoState).ErrorMsgbody);

                    // Hides any earlier error before the retry, so a stale message is not left
                    // showing while the sign-in is in progress.
                    Error.SetActive(false);
                    ErrorMsgbody.text = "";
                    // On a 200 sign-in the state is asked to fetch workerId again, using the token
                    // _PostAdminLogin has just stored. On any other code the error panel shows the
                    // sign-in code and message.
                    PostAdminUserLogin(ref login, (ref AdminLoginResult result) =>
                    {


                        switch (result.code)
                        {
                            case 200:

                                {

                                    print(string.Format("reconnect Result {0}", result.code));
                                    (FaceSceneBehavior.inst.currentState as RegisterInfoState).GetWorker(workerId);
                                }

                                break;


                            default:
                                {

                                    // The format ends with two newlines, and Remove drops the last
                                    // one. For example, code 888 with expire "Unknown Login http
                                    // Error\n" becomes "reconnect error 888 :\nUnknown Login http
                                    // Error\n\n" after formatting, then loses its final newline.
                                    string msg = string.Format("reconnect error {0} :\n{1}\n\n", result.code, result.expire);
                                    Error.SetActive(true);
                                    ErrorMsgbody.text = msg.Remove(msg.Length - 1);
                                }
                                break;
                        }
                    });
                    break;

                case 500:
                    nothing = JsonConvert.DeserializeObject<WorkerResult>(www.downloadHandler.text);
                    callback(ref nothing);
                    break;

                default:
                    // For unlisted codes, the string codes fill nothing.result.
                    if (www.isHttpError)
                    {
                        // The string codes distinguish the three cases for callers. An unlisted
                        // code of 400 or more, such as 404, lands here as WWW-HTTPERROR.
                        nothing.result.code = "WWW-HTTPERROR";
                        nothing.result.message = "http Error\n";
                    }
                    else if (www.isNetworkError)
                    {
                        nothing.result.code = "WWW-NETWORKERROR";
                        nothing.result.message = "Connection refused\n";

                    }
                    else
                    {
                        nothing.result.code = "WWW-UNKNOWNERROR";
                        // Neither error flag is set here, for example a 204. The raw body is
                        // handed over as the message.
                        nothing.result.message = www.downloadHandler.text;

                    }
                    callback(ref nothing);
                    break;
            }
        }
        yield break;
    }

    /// <summary>
    /// Fetches the worker list filtered by listType. The 401 path depends on the current state
    /// being a WorkerSelectState.
    /// </summary>
    private IEnumerator _GetWorkerList(int listType, GetWorkerListFunc callback)
    {
        // For example, listType 2 requests URL + "/worker?type=2".
        var url = URL + "/worker?type=" + listType.ToString();

        print(url);
        using (UnityWebRequest www = UnityWebRequest.Get(url))
        {
            www.SetRequestHeader("Authorization", "Bearer " + currentToken);
            UnityWebRequestAsyncOperation request = www.SendWebRequest();

            while (!request.isDone)
            {
                print(string.Format("processing.. {0}", request.progress));
                yield return null;
            }
            print(string.Format("httpError: {0},networkError: {1} ", www.isHttpError, www.isNetworkError));
            print(www.downloadHandler.text);
            print("responseCode : " + www.responseCode);

            WorkerListResult nothing = new WorkerListResult();
            switch (www.responseCode)
            {
                case 200:
                    nothing = JsonConvert.DeserializeObject<WorkerListResult>(www.downloadHandler.text);
                    callback(ref nothing);
                    break;
                case 400:
                    nothing = JsonConvert.DeserializeObject<WorkerListResult>(www.downloadHandler.text);
                    callback(ref nothing);
                    break;
                // The same re-login flow as _GetWorker. listType is captured by the lambda, so the
                // retry asks WorkerSelectState for the same list type.
                case 401:

                    Debug.LogWarning("Token expired. reconnecting...");
                    var login = new Post_AdminUser(AdminID, AdminPW);
                    // Requires FaceSceneBehavior's current state to be a WorkerSelectState at the
                    // moment the 401 is handled.
                    var Error = ((FaceSceneBehavior.inst.currentState as WorkerSelectState).Error);
                    var ErrorMsgbody = ((FaceSceneBehavior.inst.currentState as WorkerSelectState).ErrorMsgbody);

                    Error.SetActive(false);
                    ErrorMsgbody.text = "";
                    PostAdminUserLogin(ref login, (ref AdminLoginResult result) =>
                    {


                        switch (result.code)
                        {
                            case 200:

                                {

                                    print(string.Format("reconnect Result {0}", result.code));
                                    (FaceSceneBehavior.inst.currentState as WorkerSelectState).GetWorkerList(listType);
                                }

                                break;


                            default:
                                {

                                    string msg = string.Format("reconnect error {0} :\n{1}\n\n", result.code, result.expire);
                                    Error.SetActive(true);
                                    ErrorMsgbody.text = msg.Remove(msg.Length - 1);
                                }
                                break;
                        }
                    });
                    break;

                case 500:
                    nothing = JsonConvert.DeserializeObject<WorkerListResult>(www.downloadHandler.text);
                    callback(ref nothing);
                    break;
                default:
                    if (www.isHttpError)
                    {
                        nothing.result.code = "WWW-HTTPERROR";
                        nothing.result.message = "http Error\n";
                    }
                    else if (www.isNetworkError)
                    {
                        nothing.result.code = "WWW-NETWORKERROR";
                        nothing.result.message = "Connection refused\n";

                    }
                    else
                    {
                        nothing.result.code = "WWW-UNKNOWNERROR";
                        nothing.result.message = www.downloadHandler.text;

                    }
                    callback(ref nothing);
                    break;

            }
        }
        yield break;
    }

    /// <summary>
    /// Fetches companies from URL/company, unlike _GetRegionList, which calls the device manager.
    /// Its 401 path also expects a WorkerSelectState.
    /// </summary>
    private IEnumerator _GetCompanyList(GETCompanyListFunc callback)
    {
        using (UnityWebRequest www = UnityWebRequest.Get(URL + "/company"))
        {
            www.SetRequestHeader("Authorization", "Bearer " + currentToken);
            UnityWebRequestAsyncOperation request = www.SendWebRequest();

            while (!request.isDone)
            {
                print(string.Format("processing.. {0}", request.progress));
                yield return null;
            }
            print(string.Format("httpError: {0},networkError: {1} ", www.isHttpError, www.isNetworkError));
            print(www.downloadHandler.text);
            print("responseCode : " + www.responseCode);

            GET_CompanyList nothing = new GET_CompanyList();

            switch (www.responseCode)
            {
                case 200:
                    nothing = JsonConvert.DeserializeObject<GET_CompanyList>(www.downloadHandler.text);
                    callback(ref nothing);
                    break;
                
                case 400:
                    nothing = JsonConvert.DeserializeObject<GET_CompanyList>(www.downloadHandler.text);
                    callback(ref nothing);
                    break;
                 // On a successful re-login, WorkerSelectState.GetCompanyList is asked to request
                 // the companies again. The original callback is not called in either outcome.
                 case 401:

                    Debug.LogWarning("Token expired. reconnecting...");
                    var login = new Post_AdminUser(AdminID, AdminPW);
                    // Requires FaceSceneBehavior's current state to be a WorkerSelectState when
                    // the 401 arrives.
                    var Error = ((FaceSceneBehavior.inst.currentState as WorkerSelectState).Error);
                    var ErrorMsgbody = ((FaceSceneBehavior.inst.currentState as WorkerSelectState).ErrorMsgbody);

                    Error.SetActive(false);
                    ErrorMsgbody.text = "";
                    PostAdminUserLogin(ref login, (ref AdminLoginResult result) =>
                    {


                        switch (result.code)
                        {
                            case 200:

                                {

                                    print(string.Format("reconnect Result {0}", result.code));
                                    (FaceSceneBehavior.inst.currentState as WorkerSelectState).GetCompanyList();
                                }

                                break;


                            default:
                                {

                                    string msg = string.Format("reconnect error {0} :\n{1}\n\n", result.code, result.expire);
                                    Error.SetActive(true);
                                    ErrorMsgbody.text = msg.Remove(msg.Length - 1);
                                }
                                break;
                        }
                    });
                    break;
                case 500:
                    nothing = JsonConvert.DeserializeObject<GET_CompanyList>(www.downloadHandler.text);
                    callback(ref nothing);
                    break;
                
                default:
                    if (www.isHttpError)
                    {
                        nothing.result.code = "WWW-HTTPERROR";
                        nothing.result.message = "http Error\n";
                    }
                    else if (www.isNetworkError)
                    {
                        nothing.result.code = "WWW-NETWORKERROR";
                        nothing.result.message = "Connection refused\n";

                    }
                    else
                    {
                        nothing.result.code = "WWW-UNKNOWNERROR";
                        nothing.result.message = www.downloadHandler.text;

                    }
                    callback(ref nothing);
                    break;

            }
        }
        yield break;
    }

    /// <summary>
    /// Posts newWorkerString to URL/worker with the bearer token. The outcome is reported as a
    /// Result, except on a 401, which retries through CreateWorkerState.
    /// </summary>
    private IEnumerator _PostEnrollWorker(POSTWorkerInfoFunc callback)
    {


        print(newWorkerString);
        // As in the other posts, the form argument is replaced by the raw JSON handler set below.
        using (UnityWebRequest www = UnityWebRequest.Post(URL + "/worker", "POST"))
        {
            
            UploadHandlerRaw uh = new UploadHandlerRaw(System.Text.Encoding.UTF8.GetBytes(newWorkerString));
            uh.contentType = "application/json";
            www.SetRequestHeader("Authorization", "Bearer " + currentToken);
            www.uploadHandler = uh;

            UnityWebRequestAsyncOperation request = www.SendWebRequest();

            while (!request.isDone)
            {
                print(string.Format("processing.. {0}", request.progress));
                yield return null;
            }
            print(string.Format("httpError: {0},networkError: {1} ", www.isHttpError, www.isNetworkError));
            print(www.downloadHandler.text);
            print("responseCode : " + www.responseCode);

            Result nothing = new Result();


            switch (www.responseCode)
            {
                case 200:
                    nothing = JsonConvert.DeserializeObject<Result>(www.downloadHandler.text);
                    callback(ref nothing);
                    break;
                case 400:
                    nothing = JsonConvert.DeserializeObject<Result>(www.downloadHandler.text);
                    callback(ref nothing);
                    break;
                // On a 401 the original callback never runs. A successful sign-in re-runs
                // CreateWorkerInfo on the state. A failed one also hides the state's LoadingScreen
                // before showing the error.
                case 401:
                    
                    Debug.LogWarning("Token expired. reconnecting...");
                    var login = new Post_AdminUser(AdminID, AdminPW);
                    // Requires FaceSceneBehavior's current state to be a CreateWorkerState when
                    // the 401 is handled.
                    var Error = ((FaceSceneBehavior.inst.currentState as CreateWorkerState).Error);
                    var ErrorMsgbody = ((FaceSceneBehavior.inst.currentState as CreateWorkerState).ErrorMsgbody);
                
                    Error.SetActive(false);
                    ErrorMsgbody.text = "";
                    PostAdminUserLogin(ref login, (ref AdminLoginResult result) =>
                    {


                        switch (result.code)
                        {
                            case 200:

                                {

                                    print(string.Format("reconnect Result {0}", result.code));
                                    (FaceSceneBehavior.inst.currentState as CreateWorkerState).CreateWorkerInfo();
                                }

                                break;


                            default:
                                {

                                    string msg = string.Format("reconnect error {0} :\n{1}\n\n", result.code, result.expire);
                                    (FaceSceneBehavior.inst.currentState as CreateWorkerState).LoadingScreen.SetActive(false);
                                    Error.SetActive(true);
                                    ErrorMsgbody.text = msg.Remove(msg.Length - 1);
                                }
                                break;
                        }
                    });
                    break;

                case 500:
                    nothing = JsonConvert.DeserializeObject<Result>(www.downloadHandler.text);
                    callback(ref nothing);
                    break;
                
                default:
                    if (www.isHttpError)
                    {
                        nothing.result.code = "WWW-HTTPERROR";
                        nothing.result.message = "http Error\n";
                    }
                    else if (www.isNetworkError)
                    {
                        nothing.result.code = "WWW-NETWORKERROR";
                        nothing.result.message = "Connection refused\n";

                    }
                    else
                    {
                        nothing.result.code = "WWW-UNKNOWNERROR";
                        nothing.result.message = www.downloadHandler.text;

                    }
                    callback(ref nothing);
                    break;

            }
        }
        yield break;
    }

    /// <summary>
    /// Sends updateWorkerString with PUT to URL/worker. The reply is handled as in
    /// _PostEnrollWorker, with CheckWorkerInfoState taking the retry.
    /// </summary>
    private IEnumerator _PutEnrollWorker(PutWorkerInfoFunc callback)
    {


        print(updateWorkerString);
        print("PUT ENROLL WORKER");
        // UnityWebRequest.Put starts with the bytes of "PUT" as its body. Assigning uh below
        // replaces them with the JSON.
        using (UnityWebRequest www = UnityWebRequest.Put(URL + "/worker", "PUT"))
        {
            
            UploadHandlerRaw uh = new UploadHandlerRaw(System.Text.Encoding.UTF8.GetBytes(updateWorkerString));
            uh.contentType = "application/json";
            www.SetRequestHeader("Authorization", "Bearer " + currentToken);
            www.uploadHandler = uh;

            UnityWebRequestAsyncOperation request = www.SendWebRequest();

            while (!request.isDone)
            {
                print(string.Format("processing.. {0}", request.progress));
                yield return null;
            }
            print(string.Format("httpError: {0},networkError: {1} ", www.isHttpError, www.isNetworkError));
            print(www.downloadHandler.text);
            print("responseCode : " + www.responseCode);

            Result nothing = new Result();


            switch (www.responseCode)
            {
                case 200:
                    nothing = JsonConvert.DeserializeObject<Result>(www.downloadHandler.text);
                    callback(ref nothing);
                    break;
                 case 400:
                    nothing = JsonConvert.DeserializeObject<Result>(www.downloadHandler.text);
                    callback(ref nothing);
                    break;
                // A 401 re-login re-runs PutWorkerInfo on the state. A failed sign-in hides its
                // LoadingScreen and shows the error instead.
                case 401:

                    Debug.LogWarning("Token expired. reconnecting...");
                    var login = new Post_AdminUser(AdminID, AdminPW);
                    // Requires FaceSceneBehavior's current state to be a CheckWorkerInfoState when
                    // the 401 arrives.
                    var Error = ((FaceSceneBehavior.inst.currentState as CheckWorkerInfoState).Error);
                    var ErrorMsgbody = ((FaceSceneBehavior.inst.currentState as CheckWorkerInfoState).ErrorMsgbody);

                    Error.SetActive(false);
                    ErrorMsgbody.text = "";
                    PostAdminUserLogin(ref login, (ref AdminLoginResult result) =>
                    {


                        switch (result.code)
                        {
                            case 200:

                                {

                                    print(string.Format("reconnect Result {0}", result.code));
                                    (FaceSceneBehavior.inst.currentState as CheckWorkerInfoState).PutWorkerInfo();
                                }

                                break;


                            default:
                                {

                                    string msg = string.Format("reconnect error {0} :\n{1}\n\n", result.code, result.expire);
                                    (FaceSceneBehavior.inst.currentState as CheckWorkerInfoState).LoadingScreen.SetActive(false);
                                    Error.SetActive(true);
                                    ErrorMsgbody.text = msg.Remove(msg.Length - 1);
                                }
                                break;
                        }
                    });
                    break;
                case 500:
                    nothing = JsonConvert.DeserializeObject<Result>(www.downloadHandler.text);
                    callback(ref nothing);
                    break;
               
                default:
                    if (www.isHttpError)
                    {
                        nothing.result.code = "WWW-HTTPERROR";
                        nothing.result.message = "http Error\n";
                    }
                    else if (www.isNetworkError)
                    {
                        nothing.result.code = "WWW-NETWORKERROR";
                        nothing.result.message = "Connection refused\n";

                    }
                    else
                    {
                        nothing.result.code = "WWW-UNKNOWNERROR";
                        nothing.result.message = www.downloadHandler.text;

                    }
                    callback(ref nothing);
                    break;

            }
        }
        yield break;
    }

    /// <summary>
    /// Posts newCompanyString to URL/company. A 401 is retried through
    /// AddDepartmentState.RegisterCompany after sign-in.
    /// </summary>
    private IEnumerator _PostCompany(POSTCompanyFunc callback)
    {
        using (UnityWebRequest www = UnityWebRequest.Post(URL + "/company", "POST"))
        {
            
            UploadHandlerRaw uh = new UploadHandlerRaw(System.Text.Encoding.UTF8.GetBytes(newCompanyString));
            uh.contentType = "application/json";
            www.SetRequestHeader("Authorization", "Bearer " + currentToken);
            www.uploadHandler = uh;

            UnityWebRequestAsyncOperation request = www.SendWebRequest();

            while (!request.isDone)
            {
                print(string.Format("processing.. {0}", request.progress));
                yield return null;
            }
            print(string.Format("httpError: {0},networkError: {1} ", www.isHttpError, www.isNetworkError));
            print(www.downloadHandler.text);
            print("responseCode : " + www.responseCode);

            Result nothing = new Result();


            switch (www.responseCode)
            {
                case 200:
                    nothing = JsonConvert.DeserializeObject<Result>(www.downloadHandler.text);
                    callback(ref nothing);
                    break;
                case 400:
                    nothing = JsonConvert.DeserializeObject<Result>(www.downloadHandler.text);
                    callback(ref nothing);
                    break;
                case 401:

                    Debug.LogWarning("Token expired. reconnecting...");
                    var login = new Post_AdminUser(AdminID, AdminPW);
                    // Requires FaceSceneBehavior's current state to be an AddDepartmentState when
                    // the 401 is handled.
                    var Error = ((FaceSceneBehavior.inst.currentState as AddDepartmentState).Error);
                    var ErrorMsgbody = ((FaceSceneBehavior.inst.currentState as AddDepartmentState).ErrorMsgbody);

                    Error.SetActive(false);
                    ErrorMsgbody.text = "";
                    PostAdminUserLogin(ref login, (ref AdminLoginResult result) =>
                    {


                        switch (result.code)
                        {
                            case 200:

                                {

                                    print(string.Format("reconnect Result {0}", result.code));
                                    (FaceSceneBehavior.inst.currentState as AddDepartmentState).RegisterCompany();
                                }

                                break;


                            default:
                                {

                                    string msg = string.Format("reconnect error {0} :\n{1}\n\n", result.code, result.expire);
                                    (FaceSceneBehavior.inst.currentState as AddDepartmentState).LoadingScreen.SetActive(false);
                                    Error.SetActive(true);
                                    ErrorMsgbody.text = msg.Remove(msg.Length - 1);
                                }
                                break;
                        }
                    });
                    break;
                case 500:
                    nothing = JsonConvert.DeserializeObject<Result>(www.downloadHandler.text);
                    callback(ref nothing);
                    break;
                
                default:
                    if (www.isHttpError)
                    {
                        nothing.result.code = "WWW-HTTPERROR";
                        nothing.result.message = "http Error\n";
                    }
                    else if (www.isNetworkError)
                    {
                        nothing.result.code = "WWW-NETWORKERROR";
                        nothing.result.message = "Connection refused\n";

                    }
                    else
                    {
                        nothing.result.code = "WWW-UNKNOWNERROR";
                        nothing.result.message = www.downloadHandler.text;

                    }
                    callback(ref nothing);
                    break;

            }
        }
        yield break;
    }

    /// <summary>
    /// Posts an attendance record to URL/log. A 200 reply is checked against the worker's health
    /// and schedule flags before the callback runs.
    /// </summary>
    private IEnumerator _PostWorkerAttend(PostWorkerAttendFunc callback)
    {
        
        print(AttendWorkerString);

        using (UnityWebRequest www = UnityWebRequest.Post(URL + "/log", "POST"))
        {
            
            UploadHandlerRaw uh = new UploadHandlerRaw(System.Text.Encoding.UTF8.GetBytes(AttendWorkerString));
            uh.contentType = "application/json";
            www.SetRequestHeader("Authorization", "Bearer " + currentToken);
            www.uploadHandler = uh;

            // Logged before SendWebRequest, so no server reply has arrived yet and this value does
            // not reflect one.
            print("responseCode : " + www.responseCode);

            UnityWebRequestAsyncOperation request = www.SendWebRequest();

            while (!request.isDone)
            {
                print(string.Format("processing.. {0}", request.progress));
                yield return null;
            }
            print(string.Format("httpError: {0},networkError: {1} ", www.isHttpError, www.isNetworkError));
            print(www.downloadHandler.text);
            print(www.responseCode);

            WorkerAttendResult nothing = new WorkerAttendResult();


            switch (www.responseCode)
            {
                case 200:


                    {
                        nothing = JsonConvert.DeserializeObject<WorkerAttendResult>(www.downloadHandler.text);

                        print("HEALTH RECEIVED");
                        print(nothing.worker_info.health);
                        // The health flag is checked first, so when both flags are false only
                        // FACE-F0100 is set. With health true and schedule false the code becomes
                        // FACE-F0099. With both true the server's own result is kept.
                        if (nothing.worker_info.health ==false ) {

                            nothing.result.code = "FACE-F0100";
                            nothing.result.message = "Your health check date is expired.";

                        }
                        else if (nothing.worker_info.schedule == false)
                        {
                            nothing.result.code = "FACE-F0099";
                            nothing.result.message = "You are not allowed to enter because you are not in the work schedule today.\n";
                        }

                        // The callback runs for every 200, including rejected entries. Callers
                        // must read result.code to tell an admitted worker from one refused for
                        // health or schedule.
                        callback(ref nothing);
                    }

                    break;
                case 400:
                    nothing = JsonConvert.DeserializeObject<WorkerAttendResult>(www.downloadHandler.text);
                    callback(ref nothing);
                    break;
                // This request relies on the FaceSceneBehaviorU controller and ResultStateU, not
                // on FaceSceneBehavior like the other 401 handlers.
                case 401:

                    Debug.LogWarning("Token expired. reconnecting...");
                    var login = new Post_AdminUser(AdminID, AdminPW);
                    // Requires FaceSceneBehaviorU's current state to be a ResultStateU when the
                    // 401 arrives. The panel references are captured now for use in the lambda.
                    var Error = ((FaceSceneBehaviorU.inst.currentState as ResultStateU).Error);
                    var ErrorMsgbody = ((FaceSceneBehaviorU.inst.currentState as ResultStateU).ErrorMsgbody);

                    Error.SetActive(false);
                    ErrorMsgbody.text = "";
                    // The lambda hides the LoadingScreen before checking the sign-in result, so it
                    // is hidden in both outcomes. A 200 then re-runs PostWorkerAttend on the
                    // state.
                    PostAdminUserLogin(ref login, (ref AdminLoginResult result) =>
                    {
                        (FaceSceneBehaviorU.inst.currentState as ResultStateU).LoadingScreen.SetActive(false);

                        switch (result.code)
                        {
                            case 200:

                                {

                                    print(string.Format("reconnect Result {0}", result.code));
                                    (FaceSceneBehaviorU.inst.currentState as ResultStateU).PostWorkerAttend();
                                }

                                break;


                            default:
                                {
                                    (FaceSceneBehaviorU.inst.currentState as ResultStateU).LoadingScreen.SetActive(false);
                                    string msg = string.Format("reconnect error {0} :\n{1}\n\n", result.code, result.expire);
                                    Error.SetActive(true);
                                    ErrorMsgbody.text = msg.Remove(msg.Length - 1);
                                }
                                break;
                        }
                    });
                    break;

                case 500:
                    nothing = JsonConvert.DeserializeObject<WorkerAttendResult>(www.downloadHandler.text);
                    callback(ref nothing);
                    break;

                default:
                    // Codes other than 200, 400, 401 and 500 get the same local string codes as
                    // the worker requests. For example, a 404 gives WWW-HTTPERROR.
                    if (www.isHttpError)
                    {
                        nothing.result.code = "WWW-HTTPERROR";
                        nothing.result.message = "http Error\n";
                    }
                    else if (www.isNetworkError)
                    {
                        nothing.result.code = "WWW-NETWORKERROR";
                        nothing.result.message = "Connection refused\n";

                    }
                    else
                    {
                        nothing.result.code = "WWW-UNKNOWNERROR";
                        nothing.result.message = www.downloadHandler.text;
                    }
                    callback(ref nothing);
                    break;

            }
        }
        yield break;
    }

}
