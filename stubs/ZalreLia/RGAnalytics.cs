// Stand-in for the studio's analytics service client (RGAnalytics): events are logged, not sent.
using UnityEngine;

public static class RGAnalytics {
    public static void Initialize() {
        Debug.Log("RGAnalytics: initialized");
    }

    public static void SendEvent(string a1, string a2, string a3, string a4 = "", string a5 = "", string a6 = "",
        string a7 = "", string a8 = "", string a9 = "", string a10 = "", string a11 = "", string a12 = "",
        string a13 = "", string a14 = "", string a15 = "") {
        string[] values = { a1, a2, a3, a4, a5, a6, a7, a8, a9, a10, a11, a12, a13, a14, a15 };
        int count = values.Length;
        while (count > 1 && string.IsNullOrEmpty(values[count - 1])) {
            count--;
        }
        Debug.Log("RGAnalytics.SendEvent: " + string.Join(", ", values, 0, count));
    }
}
