/*
 * Hub contract with two async calls: send a CommsStatusDto, or signal a trigger.
 */
using System.Threading.Tasks;

namespace MellaNo.ImageCaptureService.SignalR
{
    public interface ICommsHub
    {
        Task CommsStatus(CommsStatusDto commsStatusDto);
        Task Trigger();
    }
}
