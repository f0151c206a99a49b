// Stand-in for NGUI (global namespace): EventDelegate, a callback wrapper.
using System.Collections.Generic;

public class EventDelegate {
    public delegate void Callback();

    private readonly Callback mCallback;

    public EventDelegate(Callback call) {
        mCallback = call;
    }

    public bool Execute() {
        if (mCallback == null) return false;
        mCallback();
        return true;
    }

    public static void Execute(List<EventDelegate> list) {
        if (list == null) return;
        // NGUI logs a throwing callback and goes on, while here an exception stops the rest of the
        // list.
        foreach (var del in list.ToArray()) {
            if (del != null) del.Execute();
        }
    }
}
