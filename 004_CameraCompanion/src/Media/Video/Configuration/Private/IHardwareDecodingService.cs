/*
 * Declares hardware decoding settings: an enable toggle, a read-only supported flag, asynchronous
 * retrieval of graphics card view models, and a setter for the graphics card used for decoding.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using CameraCompanion.Media.Video.Configuration.Private.GraphicsCards;

namespace CameraCompanion.Media.Video.Configuration.Private
{
    internal interface IHardwareDecodingService
    {
        bool IsHardwareDecodingEnabled { get; set; }

        bool IsHardwareDecodingSupported { get; }


        Task<IEnumerable<GraphicsCardViewModel>> GetGraphicsCardViewModelsAsync();

        void SetDecodingGraphicsCard(GraphicsCards.GraphicsCard graphicsCard);
    }
}
