/*
 * Holds an inspector-assigned array of model objects; no behavior of its own.
 */
using UnityEngine;

public class BuildingHelper : MonoBehaviour
{
	public GameObject[] models;
}
