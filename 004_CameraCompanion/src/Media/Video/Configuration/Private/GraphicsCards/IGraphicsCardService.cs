/*
 * Declares an asynchronous query that returns a sequence of graphics cards.
 */
using System.Collections.Generic;

namespace CameraCompanion.Media.Video.Configuration.Private.GraphicsCards
{
    internal interface IGraphicsCardService
    {
        System.Threading.Tasks.Task<IEnumerable<GraphicsCard>> GetGraphicsCardsAsync();
    }
}
