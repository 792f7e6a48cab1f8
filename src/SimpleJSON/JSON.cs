/*
 * Forwards a JSON string to JSONNode.Parse and returns the resulting node.
 */
using UnityEngine;

namespace SimpleJSON
{
    public static class JSON
    {
        public static JSONNode Parse(string aJSON)
        {
            return JSONNode.Parse (aJSON);
        }
    }
}
