// Stand-in for the SuperBlur camera effect: a component whose enabled flag turns the blur on or off
// (nothing is drawn here).
using UnityEngine;

public class SuperBlur : MonoBehaviour
{
}
