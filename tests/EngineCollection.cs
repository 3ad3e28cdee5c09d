using Xunit;

/// <summary>The engine stand-in keeps its objects in statics, so the tests that drive it run one at a time.</summary>
[CollectionDefinition("Engine", DisableParallelization = true)]
public class EngineCollection
{
}
