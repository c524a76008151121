/*
 * Keeps one component, on Android only, that asks a native Java helper whether the app came from
 * Amazon's store. It calls the helper once at Awake and caches the answer for isAmazon.
 */
using UnityEngine;

public class AmazonChecker : MonoBehaviour {

    static AmazonChecker _instance = null;

    AndroidJavaObject _jo;

    bool _isAmazon = false;
    enum versionChecker
    {
        TestAmazon,
        TestGooglePlay,
        Release
    }

    /// <summary>
    /// Release reports the native answer. The test values force isAmazon to return true or false.
    /// </summary>
    versionChecker _version = versionChecker.Release;

    void Awake()
    {
        // The helper object goes with the component, so repeated getInstance calls leave nothing behind.
        if (_instance != null || Application.platform != RuntimePlatform.Android)
        {
            Destroy(gameObject);
            return;
        }

        _instance = this;

        _isAmazon = false;

        // The using block disposes only the class handle. The instance in _jo is kept.
        using (var jc = new AndroidJavaClass("com.unity.amazonchecker.AmazonChecker"))
        {
            _jo = jc.CallStatic<AndroidJavaObject>("instance");
            checkMarket();
        }
    }

    void checkMarket()
    {

        if (_jo != null)
        {
            _jo.Call("check");
            // The helper stores its answer in a Java field named result, which is read after check
            // returns.
            _isAmazon = _jo.Get<bool>("result");
        }
    }

    public bool isAmazon()
    {
        if (_version == versionChecker.TestAmazon)
        {
            return true;
        }
        else if (_version == versionChecker.TestGooglePlay)
        {
            return false;
        }
        else
        {
            return _isAmazon;
        }
    }

    public static AmazonChecker getInstance()
    {
        // AddComponent runs Awake at once, which registers the new component as _instance on
        // Android.
        if (_instance == null)
        {
            var obj = new GameObject("AmazonChecker");
            return obj.AddComponent<AmazonChecker>();
        }

        return _instance;
    }
}
