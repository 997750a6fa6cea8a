namespace DrariRen.DraveVo.MiddleLayer.Common
{
    public enum MediaType
    {
        Unknown = 0,
        Image,
        Flash,
        Video,
        Audio,
        Stream,
        CaptureCard,
        Control,
        WebContent,
        RssFeed
    }

    public enum MediaWindowType
    {
        Standard = 0,
        Ticker,
        StaticImage,
        StaticText,
        GenericImage,
        Counter,
        TodaysMenu,
        Widget,
        YouTube,
        AIR
    }

    public enum LayoutOrientation
    {
        Landscape = 0,
        Portrait
    }

    public enum ImpressionLoggingMode
    {
        Off = 0,
        OfflineBasic,
        OfflineFull,
        OnlineFull
    }

    public enum ControlType
    {
        Unknown = 0,
        KeyPress
    }

    public enum DialInTimingPreference
    {
        Interval = 0,
        DialInTime = 1
    }

    public enum DravevoClientEdition
    {
        Display = 0,
        Desktop = 1,
        ScreenSaver = 2,
        Lite,
        SignController,
        SignMedia
    }

    public enum ApplicationType
    {
        SignController,
        MediaPlayer
    }

    public enum Source
    {
        Unknown = 0,
        PC,
        PC2,
        BNC,
        BNC2,
        Component,
        Component2,
        DVI,
        DVI2,
        HDMI,
        HDMI2,
        MagicNet,
        Video,
        Video2,
        Video3,
        Video4
    }

    public enum ScreenCommand
    {
        On,
        Off,
        Sync,
        PowerOn
    }
}
