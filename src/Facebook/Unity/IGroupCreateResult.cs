/*
 * Result of creating a group, exposing the new group's id.
 */
namespace Facebook.Unity
{
    using UnityEngine;

    public interface IGroupCreateResult : IResult
    {
        string GroupId { get; }
    }
}
