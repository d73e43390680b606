/*
 * Declares Png2RGBA4444 as an empty public class with no members.
 */
using UnityEngine;



public class Png2RGBA4444 {
}
