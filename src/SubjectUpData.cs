/*
 * Pairs a subject id with a float amount added to it.
 */
using UnityEngine;
using Quest;

public struct SubjectUpData {
	public int subject_id;
	public float added_value;

	public SubjectUpData(int id, float added)
	{
		subject_id = id;
		added_value = added;
	}
}
