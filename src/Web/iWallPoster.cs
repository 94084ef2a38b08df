/*
 * Contract for posting a message to a wall, with success reported as a boolean task.
 */
using Kindler.UI;
using System.Threading.Tasks;

namespace Kindler.Web
{ 
    public interface iWallPoster
    {
        Task<bool> WhenPosted( string message );
    }
}
