/*
 * Pairs a mount type with its controller for serialization, and holds apply, update and remove
 * callbacks that default to doing nothing.
 */
using UnityEngine;
using System;

[Serializable]
public class MountTypeInfo
{
	public MountType 			_Type;
	public MountReferenceController 	_Controller;
}

internal class UpgradeTypeHandler
{
	public Action<MountReferenceController> Apply				= (x)=> {};
	public Action<MountReferenceController> Update			= (x)=> {};
	public Action<MountReferenceController> Remove				= (x)=> {};
}
