/*
 * A ScriptableObject asset that stores a serialized list of name strings.
 */
using System.Collections.Generic;
using UnityEngine;

public class NameList : ScriptableObject {
    public List<string> _names;
}
