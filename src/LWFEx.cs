/*
 * Global callback types that IRenderFactoryEx refers to through global qualifiers.
 */
using UnityEngine;
using LWF.UnityRenderer;

public delegate void CheckImagePoolDelegate(Material material, string keyname, bool isLoading);
public delegate void CheckSetTextDelegate(LWF.TextData text);
