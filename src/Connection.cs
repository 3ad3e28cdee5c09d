using System;

/// <summary>
/// One link of the course graph: from an output endpoint to an input endpoint, kept by Controller
/// under its connectionId and saved with the course.
/// </summary>
[Serializable]
public class Connection
{
    public string fromId;
    public string toId;
    public string connectionId;
}
