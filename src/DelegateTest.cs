/*
 * On Awake, connects HandleSimple and HandleWithArgument to two plain delegate fields and to two
 * events. It then calls all four once, logging before each call, so the console shows each kind of
 * dispatch reaching its handler.
 */
using UnityEngine;

public class DelegateTest : MonoBehaviour
{
    public delegate void SimpleCallback();

    public delegate void CallbackWithArgument(string message);

    private SimpleCallback _onSimpleCallback;

    private CallbackWithArgument _onCallbackWithArgument;

    public event SimpleCallback _simpleEvent;

    public event CallbackWithArgument _eventWithArgument;

    // Use this for initialization
    void Awake ()
    {
        Debug.Log("running delegate test...");
        _onSimpleCallback = HandleSimple;
        _onCallbackWithArgument = HandleWithArgument;

        // Events take subscribers with +=, which adds to the invocation list; the fields above are
        // assigned directly.
        _simpleEvent += HandleSimple;
        _eventWithArgument += HandleWithArgument;

        // Calling a null delegate throws, hence the checks. Here each one has just been given a
        // handler, so all four calls run.
        if (_onSimpleCallback != null)
        {
            Debug.Log("calling _onSimpleCallback() ...");
            _onSimpleCallback();
        }

        if (_onCallbackWithArgument != null)
        {
            Debug.Log("calling _onCallbackWithArgument(\"testCallback\") ...");
            _onCallbackWithArgument("testCallback");
        }

        if (_simpleEvent != null)
        {
            Debug.Log("calling _simpleEvent() ...");
            _simpleEvent();
        }

        if (_eventWithArgument != null)
        {
            Debug.Log("calling _eventWithArgument(\"testEvent\") ...");
            _eventWithArgument("testEvent");
        }
    }

    void HandleSimple()
    {
        Debug.Log("HandleSimple()");
    }

    void HandleWithArgument(string message)
    {
        Debug.Log("HandleWithArgument(string message): " + message);
    }
}
