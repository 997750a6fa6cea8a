namespace DrariRen.DraveVo.MiddleLayer.Common
{
    /// <summary>
    /// The display hardware, as served by the MDC controller.
    /// </summary>
    public interface IHardwareController
    {
        bool ScreenOn();
        bool ScreenOff();
        bool PIPOn(int x, int y, int width, int height, Source source);
        bool PIPOff();
        bool SetSource(Source source);
        bool SetVolume(int volume);
    }
}
