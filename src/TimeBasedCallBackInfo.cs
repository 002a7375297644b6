// One callback of TimerCallbacks: what to run (_Callback) and when, in seconds since the timer started (_Time).
public struct TimeBasedCallBackInfo
{
    public float _Time;
    public System.Action _Callback;
}
