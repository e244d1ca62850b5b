/*
 * Name and completion flag for a phase requirement, fixed at construction because both setters are
 * private.
 */
using System;

[Serializable]
public class PhaseRequirement
{
    public string Name { get; private set; }
    public bool IsCompleted { get; private set; }

    public PhaseRequirement(string name, bool isCompleted)
    {
        Name = name;
        IsCompleted = isCompleted;
    }
}
