/*
 * Categories for status events; Message is pinned to zero, so it is the enum's default value.
 */
using log4net;

using DrariRen.DraveVo.SignController.MiddleLayer.Properties;

namespace DrariRen.DraveVo.SignController.MiddleLayer {
    /// <summary>
    /// StatusEventType
    /// </summary>
    public enum SignControllerStatusEventType {
        Message = 0,
        ScheduleUpdated,
        RegistrationRequired,
        RegistrationValidated
    }
}
