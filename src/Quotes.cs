/*
 * An asset holding an editable list of quote strings.
 */
using System.Collections.Generic;
using UnityEngine;

public class Quotes : ScriptableObject{
	public List<string> _quotes;

}
