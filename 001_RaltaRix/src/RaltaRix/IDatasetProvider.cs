/*
 * Declares a provider of named datasets as string and value pairs.
 */
namespace RaltaRix
{
    public interface IDatasetProvider<T>
    {
        (string, T)[] datasets { get; }
    }
}
