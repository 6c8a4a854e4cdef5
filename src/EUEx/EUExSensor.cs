/*
 * Starts and stops device sensors on request from script and forwards each reading to a script
 * callback. open parses a sensor type and a rate, checks both against the EUExConstants values and
 * turns the rate into a report interval in milliseconds. It then subscribes a handler to the
 * sensor's ReadingChanged event. close parses the type and detaches that handler. The sensor
 * objects and their handlers are kept in fields, so that close and a repeated open can remove the
 * same delegate that was attached.
 */
using System;
using System.Xml.Linq;

using Windows.Devices.Enumeration;
using Windows.Foundation;
using Windows.Devices;
using Windows.Devices.Sensors;
using Windows.ApplicationModel.Resources.Core;
using Windows.UI.Popups;
using Windows.Data.Json;
using Windows.ApplicationModel.Core;
using Windows.ApplicationModel;
using Windows.Storage;
using Windows.Storage.Streams;
using Windows.UI.Notifications;
using Windows.Data.Xml.Dom;
using Windows.ApplicationModel.DataTransfer;
using Windows.System;
using Windows.UI.Xaml;

namespace TelmeTia.EUEx
{
    /// <summary>
    /// 传感器处理模块
    /// </summary>
    public class EUExSensor : EUExBase
    {
        /// <summary>
        /// 回调加速度传感器变化
        /// </summary>
        const string AccelerometerCB = "uexSensor.onAccelerometerChange";

        /// <summary>
        /// 回调姿态传感器变化
        /// </summary>
        const string OrientationCB = "uexSensor.onOrientationChange";

        /// <summary>
        /// 回调磁力传感器变化
        /// </summary>
        const string MagneticCB = "uexSensor.onMagneticChange";

        /// <summary>
        /// 回调温度传感器变化
        /// </summary>
        const string TemperatureCB = "uexSensor.onTemperatureChange";

        /// <summary>
        /// 回调气压传感器变化
        /// </summary>
        const string PressureCB = "uexSensor.onPressureChange";

        /// <summary>
        /// 回调光线传感器变化
        /// </summary>
        const string LightCB = "uexSensor.onLightChange";

        /// <summary>
        /// 回调单个callback错误信息
        /// </summary>
        const string ErrorCB = "uexWidgetOne.cbError";

        /// <summary>
        /// 加速度传感器
        /// </summary>
        Accelerometer accelerometer;

        /// <summary>
        /// 姿态传感器
        /// </summary>
        OrientationSensor orientationSensor;

        /// <summary>
        /// 倾角传感器
        /// </summary>
        Inclinometer inclinometer;

        /// <summary>
        /// 光线传感器
        /// </summary>
        LightSensor lightSensor;

        /// <summary>
        /// 各传感器的读数处理，关闭或再次开启时摘除
        /// </summary>
        TypedEventHandler<Accelerometer, AccelerometerReadingChangedEventArgs> accelerometerChanged;
        /// <summary>
        /// Like accelerometerChanged, each field holds the delegate that open attached, because -=
        /// removes only that same instance. A field stays null until the first open of its type,
        /// and removing a null handler leaves the event unchanged.
        /// </summary>
        TypedEventHandler<OrientationSensor, OrientationSensorReadingChangedEventArgs> orientationChanged;
        TypedEventHandler<Inclinometer, InclinometerReadingChangedEventArgs> inclinometerChanged;
        TypedEventHandler<LightSensor, LightSensorReadingChangedEventArgs> lightChanged;

        /// <summary>
        /// 开启传感器
        /// </summary>
        /// <param name="inParameters">参数(JSON格式)[传感器类型，读取频率]</param>
        public void open(string inParameters)
        {
            // Expects exactly two entries, the type and then the rate; any other count returns
            // with no callback.
            string[] parameters = GetParameters(inParameters);
            if (parameters.Length != 2)
            {
                return;
            }

            // Both values are parsed as integers and then checked against the EUExConstants sets
            // below.
            int sensorType = Convert.ToInt32(parameters[0]);
            int rate = Convert.ToInt32(parameters[1]);

            // A type outside the six known constants is reported on uexWidgetOne.cbError with the
            // offending value and code 1170101.
            if ((sensorType != EUExConstants.Constant_SensorTypeAccelerometer) && (sensorType != EUExConstants.Constant_SensorTypeLight) && (sensorType != EUExConstants.Constant_SensorTypeMagnetic) && (sensorType != EUExConstants.Constant_SensorTypeOrientation) && (sensorType != EUExConstants.Constant_SensorTypePressure) && (sensorType != EUExConstants.Constant_SensorTypeTemperature))
            {
                ScriptCallback cb = new ScriptCallback(EUExSensor.ErrorCB, new Object[] { sensorType, EUExErrCode.ERRCODE_1170101, EUExErrCode.ERRCODE_DESCRIPT_1170101 }, false);
                DispatchEUExCallback(cb);
                return;
            }

            // The rate is checked after the type, and its error carries the rate value rather than
            // the type.
            if ((rate != EUExConstants.Constant_SensorRateFastest) && (rate != EUExConstants.Constant_SensorRateGame) && (rate != EUExConstants.Constant_SensorRateUI) && (rate != EUExConstants.Constant_SensorRateNormal))
            {
                ScriptCallback cb = new ScriptCallback(EUExSensor.ErrorCB, new Object[] { rate, EUExErrCode.ERRCODE_1170101, EUExErrCode.ERRCODE_DESCRIPT_1170101 }, false);
                DispatchEUExCallback(cb);
                return;
            }

            // Maps the rate to ReportInterval in milliseconds: fastest 1, game 17, UI 33, normal
            // 100. The starting value of 1 is always replaced, because the check above admits only
            // these four rates. For example, the normal rate asks for a reading every 100 ms,
            // about ten a second.
            uint reportInterval = 1;
            if (rate == EUExConstants.Constant_SensorRateFastest)
            {
                reportInterval = 1;
            }
            else if (rate == EUExConstants.Constant_SensorRateGame)
            {
                reportInterval = 17;
            }
            else if (rate == EUExConstants.Constant_SensorRateUI)
            {
                reportInterval = 33;
            }
            else if (rate == EUExConstants.Constant_SensorRateNormal)
            {
                reportInterval = 100;
            }

            if (sensorType == EUExConstants.Constant_SensorTypeAccelerometer)
            {
                // GetDefault returns null when the device has no such sensor; this is reported
                // with code 1170108, and the field is left null.
                accelerometer = Accelerometer.GetDefault();
                if (accelerometer == null)
                {
                    ScriptCallback cb = new ScriptCallback(EUExSensor.ErrorCB, new Object[] { sensorType, EUExErrCode.ERRCODE_1170108, EUExErrCode.ERRCODE_DESCRIPT_1170108 }, false);
                    DispatchEUExCallback(cb);
                    return;
                }

                accelerometer.ReportInterval = reportInterval;
                // Opening the same type twice replaces the earlier handler, so each reading is sent once.
                accelerometer.ReadingChanged -= accelerometerChanged;
                // The assignment inside += stores the new lambda in the field and subscribes it in
                // one step. Each reading sends AccelerationX, AccelerationY and AccelerationZ, in
                // g, to uexSensor.onAccelerometerChange.
                accelerometer.ReadingChanged += accelerometerChanged = (sender, args) =>
                {
                    AccelerometerReading reading = args.Reading;
                    Object[] values = new Object[] { reading.AccelerationX, reading.AccelerationY, reading.AccelerationZ };
                    ScriptCallback cb = new ScriptCallback(EUExSensor.AccelerometerCB, values, false);
                    DispatchEUExCallback(cb);
                };
            }
            else if (sensorType == EUExConstants.Constant_SensorTypeOrientation)
            {
                orientationSensor = OrientationSensor.GetDefault();
                if (orientationSensor == null)
                {
                    ScriptCallback cb = new ScriptCallback(EUExSensor.ErrorCB, new Object[] { sensorType, EUExErrCode.ERRCODE_1170108, EUExErrCode.ERRCODE_DESCRIPT_1170108 }, false);
                    DispatchEUExCallback(cb);
                    return;
                }

                orientationSensor.ReportInterval = reportInterval;
                orientationSensor.ReadingChanged -= orientationChanged;
                orientationSensor.ReadingChanged += orientationChanged = (sender, args) =>
                {
                    // Only the X, Y and Z parts of the quaternion are placed in the callback; W is
                    // not sent.
                    SensorQuaternion reading = args.Reading.Quaternion;
                    Object[] values = new Object[] { reading.X, reading.Y, reading.Z };
                    ScriptCallback cb = new ScriptCallback(EUExSensor.OrientationCB, values, false);
                    DispatchEUExCallback(cb);
                };
            }
            else if (sensorType == EUExConstants.Constant_SensorTypeMagnetic)
            {
                // The magnetic type is served by the Inclinometer, and its readings go to
                // uexSensor.onMagneticChange as pitch, roll and yaw in degrees.
                inclinometer = Inclinometer.GetDefault();
                if (inclinometer == null)
                {
                    ScriptCallback cb = new ScriptCallback(EUExSensor.ErrorCB, new Object[] { sensorType, EUExErrCode.ERRCODE_1170108, EUExErrCode.ERRCODE_DESCRIPT_1170108 }, false);
                    DispatchEUExCallback(cb);
                    return;
                }

                inclinometer.ReportInterval = reportInterval;
                inclinometer.ReadingChanged -= inclinometerChanged;
                inclinometer.ReadingChanged += inclinometerChanged = (sender, args) =>
                {
                    InclinometerReading reading = args.Reading;
                    Object[] values = new Object[] { reading.PitchDegrees, reading.RollDegrees, reading.YawDegrees };
                    ScriptCallback cb = new ScriptCallback(EUExSensor.MagneticCB, values, false);
                    DispatchEUExCallback(cb);
                };
            }
            else if (sensorType == EUExConstants.Constant_SensorTypeTemperature)
            {//温度传感器
                // Temperature passes the type check but is always answered with error 1170108; no
                // sensor is opened and no field changes.
                ScriptCallback cb = new ScriptCallback(EUExSensor.ErrorCB, new Object[] { sensorType, EUExErrCode.ERRCODE_1170108, EUExErrCode.ERRCODE_DESCRIPT_1170108 }, false);
                DispatchEUExCallback(cb);
            }
            else if (sensorType == EUExConstants.Constant_SensorTypePressure)
            {//气压传感器
                // Pressure is handled the same way as temperature: error 1170108 and nothing
                // opened.
                ScriptCallback cb = new ScriptCallback(EUExSensor.ErrorCB, new Object[] { sensorType, EUExErrCode.ERRCODE_1170108, EUExErrCode.ERRCODE_DESCRIPT_1170108 }, false);
                DispatchEUExCallback(cb);
            }
            else if (sensorType == EUExConstants.Constant_SensorTypeLight)
            {//光线传感器
                lightSensor = LightSensor.GetDefault();
                if (lightSensor == null)
                {
                    ScriptCallback cb = new ScriptCallback(EUExSensor.ErrorCB, new Object[] { sensorType, EUExErrCode.ERRCODE_1170108, EUExErrCode.ERRCODE_DESCRIPT_1170108 }, false);
                    DispatchEUExCallback(cb);
                    return;
                }

                lightSensor.ReportInterval = reportInterval;
                lightSensor.ReadingChanged -= lightChanged;
                lightSensor.ReadingChanged += lightChanged = (sender, args) =>
                {
                    LightSensorReading reading = args.Reading;
                    // IlluminanceInLux is a float; Convert.ToInt32 rounds it to the nearest
                    // integer, with ties going to even, so 12.5 becomes 12 and 13.5 becomes 14.
                    ScriptCallback cb = new ScriptCallback(EUExSensor.LightCB, new Object[] { Convert.ToInt32(reading.IlluminanceInLux) }, false);
                    DispatchEUExCallback(cb);
                };
            }
        }

        /// <summary>
        /// 关闭传感器
        /// </summary>
        /// <param name="inParameters">参数:传感器类型</param>
        public void close(string inParameters)
        {
            // Starts at -1 so the parse-failure callback below has a value to send; that error
            // carries -1, not the input text.
            int sensorType = -1;

            try
            {
                // Here the whole parameter string is taken as the type without GetParameters, and
                // a parse failure is caught and reported with code 1170101.
                sensorType = Convert.ToInt32(inParameters);
            }
            catch (Exception)
            {
                ScriptCallback cb = new ScriptCallback(EUExSensor.ErrorCB, new Object[] { sensorType, EUExErrCode.ERRCODE_1170101, EUExErrCode.ERRCODE_DESCRIPT_1170101 }, false);
                DispatchEUExCallback(cb);
                return;
            }

            // The same type check as in open; an unknown value is reported with code 1170101.
            if ((sensorType != EUExConstants.Constant_SensorTypeAccelerometer) && (sensorType != EUExConstants.Constant_SensorTypeLight) && (sensorType != EUExConstants.Constant_SensorTypeMagnetic) && (sensorType != EUExConstants.Constant_SensorTypeOrientation) && (sensorType != EUExConstants.Constant_SensorTypePressure) && (sensorType != EUExConstants.Constant_SensorTypeTemperature))
            {
                ScriptCallback cb = new ScriptCallback(EUExSensor.ErrorCB, new Object[] { sensorType, EUExErrCode.ERRCODE_1170101, EUExErrCode.ERRCODE_DESCRIPT_1170101 }, false);
                DispatchEUExCallback(cb);
                return;
            }

            // Closing a type that was never opened finds the field null and only assigns null
            // again, without any callback.
            if (sensorType == EUExConstants.Constant_SensorTypeAccelerometer)
            {
                // The ReadingChanged handler is removed, which stops the readings.
                if (accelerometer != null) accelerometer.ReadingChanged -= accelerometerChanged;
                // Clearing the field means the next open fetches the sensor again through
                // GetDefault and sets a new ReportInterval.
                accelerometer = null;
            }
            else if (sensorType == EUExConstants.Constant_SensorTypeOrientation)
            {
                if (orientationSensor != null) orientationSensor.ReadingChanged -= orientationChanged;
                orientationSensor = null;
            }
            else if (sensorType == EUExConstants.Constant_SensorTypeMagnetic)
            {
                if (inclinometer != null) inclinometer.ReadingChanged -= inclinometerChanged;
                inclinometer = null;
            }
            else if (sensorType == EUExConstants.Constant_SensorTypeTemperature)
            {//温度传感器
            }
            else if (sensorType == EUExConstants.Constant_SensorTypePressure)
            {//气压传感器
            }
            else if (sensorType == EUExConstants.Constant_SensorTypeLight)
            {//光线传感器
                // Same detach-then-clear steps for the light sensor. close sends no success
                // callback for any type, and for temperature and pressure it does nothing.
                if (lightSensor != null) lightSensor.ReadingChanged -= lightChanged;
                lightSensor = null;
            }
        }
    }
}
