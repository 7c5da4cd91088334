/*
 * Reads a value from a decoded response dictionary and converts it to T with Convert.ChangeType.
 * The overloads differ in how they handle a missing key or a null dictionary.
 */
using System;
using System.Collections.Generic;

public static class ResponseParser {
    public static T parse<T>(Dictionary<string, object> response, string key) {
        // Throws when the key is absent or the value cannot be converted.
        return (T)Convert.ChangeType(response[key], typeof(T));
    }
    public static T parse<T>(Dictionary<string, object> response, string key, T defaultVal) {
        return response.ContainsKey(key) ? parse<T>(response, key) : defaultVal;
    }
    public static void parse<T>(Dictionary<string, object> response, string key, Action<T> callback) {
        // A null dictionary or a missing key skips the callback entirely.
        if(response == null) {return;}
        if(!response.ContainsKey(key)) {return;}
        callback(parse<T>(response, key));
    }
}
