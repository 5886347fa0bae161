/*
 * Base for save records that turn themselves into JSON and log fields missing on load.
 */
using UnityEngine;

public abstract class AbstractData<T> {

    public abstract JSONObject toJSON();

    public static void WarningNoField(string fieldName)
    {
        Debug.Log("Warning: field was unable to load " + fieldName);
    }
}
