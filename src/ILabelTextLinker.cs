/*
 * Describes a label on a GameObject keyed by Id, with a local-string flag and a refresh method.
 */
using UnityEngine;

public interface ILabelTextLinker
{
    GameObject GameObject { get; }
    bool FromLocalString { get; }
    ulong Id { get; }
    void UpdateLabelText();
}
