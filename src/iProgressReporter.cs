/*
 * Contract for a readable and writable Progress value of any type.
 */
namespace Kindler
{
    public interface iProgressReporter<T>
    {
        T Progress { get; set; }
    }
}
