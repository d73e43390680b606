using System;

/// <summary>
/// Holds public mutable fields only, with no logic or validation.
/// </summary>
public class SubjectData
{
    public int subjectId;
    public String subjectText;
    public Boolean isTake;
    public Boolean completed;
    public SubjectReward subjectReward;
}
