namespace RelationshipDepict.Interface
{
    /// <summary>
    /// Service contract the community part asks the proxy factory for; it calls no member on it.
    /// </summary>
    public interface IThinkingMap
    {
    }
}
