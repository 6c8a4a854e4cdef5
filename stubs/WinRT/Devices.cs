// Stand-in for the Windows API (Windows.Devices.*, EasClientDeviceInformation), not the real Windows Runtime:
// devices are plain objects; the host (or a test) sets what they give through the public static "host hook"
// members, and the stand-in records what the code asked (ReportInterval, the SMS outbox).
using System;
using System.Collections.Generic;
using Windows.Foundation;

namespace Windows.Devices.Sensors
{
    public sealed class Accelerometer
    {
        /// <summary>Host hook: the device's accelerometer, returned by every GetDefault (null = none).</summary>
        public static Accelerometer Host;
        public static Accelerometer GetDefault() => Host;
        public uint ReportInterval { get; set; }
        public event TypedEventHandler<Accelerometer, AccelerometerReadingChangedEventArgs> ReadingChanged;

        /// <summary>Host hook: raises ReadingChanged on the caller's thread.</summary>
        public void RaiseReadingChanged(double x, double y, double z)
            => ReadingChanged?.Invoke(this, new AccelerometerReadingChangedEventArgs { Reading = new AccelerometerReading { AccelerationX = x, AccelerationY = y, AccelerationZ = z } });
    }

    public sealed class AccelerometerReading
    {
        public double AccelerationX { get; internal set; }
        public double AccelerationY { get; internal set; }
        public double AccelerationZ { get; internal set; }
    }

    public sealed class AccelerometerReadingChangedEventArgs
    {
        public AccelerometerReading Reading { get; internal set; }
    }

    public sealed class OrientationSensor
    {
        /// <summary>Host hook: the device's orientation sensor, returned by every GetDefault (null = none).</summary>
        public static OrientationSensor Host;
        public static OrientationSensor GetDefault() => Host;
        public uint ReportInterval { get; set; }
        public event TypedEventHandler<OrientationSensor, OrientationSensorReadingChangedEventArgs> ReadingChanged;

        /// <summary>Host hook: raises ReadingChanged on the caller's thread.</summary>
        public void RaiseReadingChanged(float x, float y, float z, float w)
            => ReadingChanged?.Invoke(this, new OrientationSensorReadingChangedEventArgs { Reading = new OrientationSensorReading { Quaternion = new SensorQuaternion { X = x, Y = y, Z = z, W = w } } });
    }

    public sealed class SensorQuaternion
    {
        public float W { get; internal set; }
        public float X { get; internal set; }
        public float Y { get; internal set; }
        public float Z { get; internal set; }
    }

    public sealed class OrientationSensorReading
    {
        public SensorQuaternion Quaternion { get; internal set; }
    }

    public sealed class OrientationSensorReadingChangedEventArgs
    {
        public OrientationSensorReading Reading { get; internal set; }
    }

    public sealed class Inclinometer
    {
        /// <summary>Host hook: the device's inclinometer, returned by every GetDefault (null = none).</summary>
        public static Inclinometer Host;
        public static Inclinometer GetDefault() => Host;
        public uint ReportInterval { get; set; }
        public event TypedEventHandler<Inclinometer, InclinometerReadingChangedEventArgs> ReadingChanged;

        /// <summary>Host hook: raises ReadingChanged on the caller's thread.</summary>
        public void RaiseReadingChanged(float pitch, float roll, float yaw)
            => ReadingChanged?.Invoke(this, new InclinometerReadingChangedEventArgs { Reading = new InclinometerReading { PitchDegrees = pitch, RollDegrees = roll, YawDegrees = yaw } });
    }

    public sealed class InclinometerReading
    {
        public float PitchDegrees { get; internal set; }
        public float RollDegrees { get; internal set; }
        public float YawDegrees { get; internal set; }
    }

    public sealed class InclinometerReadingChangedEventArgs
    {
        public InclinometerReading Reading { get; internal set; }
    }

    public sealed class LightSensor
    {
        /// <summary>Host hook: the device's light sensor, returned by every GetDefault (null = none).</summary>
        public static LightSensor Host;
        public static LightSensor GetDefault() => Host;
        public uint ReportInterval { get; set; }
        public event TypedEventHandler<LightSensor, LightSensorReadingChangedEventArgs> ReadingChanged;

        /// <summary>Host hook: raises ReadingChanged on the caller's thread.</summary>
        public void RaiseReadingChanged(float lux)
            => ReadingChanged?.Invoke(this, new LightSensorReadingChangedEventArgs { Reading = new LightSensorReading { IlluminanceInLux = lux } });
    }

    public sealed class LightSensorReading
    {
        public float IlluminanceInLux { get; internal set; }
    }

    public sealed class LightSensorReadingChangedEventArgs
    {
        public LightSensorReading Reading { get; internal set; }
    }
}

namespace Windows.Devices.Geolocation
{
    public sealed class Geolocator
    {
        /// <summary>Host hook: the position every GetGeopositionAsync gives.</summary>
        public static double HostLatitude, HostLongitude;
        /// <summary>Host hook: location access denied (GetGeopositionAsync throws UnauthorizedAccessException).</summary>
        public static bool HostDenied;
        /// <summary>Host hook: how many geolocators were constructed.</summary>
        public static int Constructed;

        public Geolocator() { Constructed++; }

        public IAsyncOperation<Geoposition> GetGeopositionAsync() => AsyncInfo.Run(() =>
        {
            if (HostDenied) throw new UnauthorizedAccessException("Access to the location is denied.");
            return new Geoposition { Coordinate = new Geocoordinate { Latitude = HostLatitude, Longitude = HostLongitude } };
        });
    }

    public sealed class Geoposition
    {
        public Geocoordinate Coordinate { get; internal set; }
    }

    public sealed class Geocoordinate
    {
        public double Latitude { get; internal set; }
        public double Longitude { get; internal set; }
    }
}

namespace Windows.Devices.Sms
{
    public enum SmsDeviceStatus { Off, Ready, Busy }

    public interface ISmsMessage { }

    public sealed class SmsTextMessage : ISmsMessage
    {
        public string To { get; set; }
        public string Body { get; set; }
    }

    /// <summary>An IAsyncAction, awaited through AsyncOperation's own GetAwaiter.</summary>
    public sealed class SendSmsMessageOperation : AsyncOperation<object, object>
    {
        internal SendSmsMessageOperation(Action work) : base((c, p) => AsyncOperation<object, object>.Run(() => { work(); return null; }).Task) { }
    }

    public sealed class SmsDevice
    {
        /// <summary>Host hook: the device GetDefaultAsync gives (null = none: GetDefaultAsync throws).</summary>
        public static SmsDevice Host;
        /// <summary>Host hook: the device's status.</summary>
        public SmsDeviceStatus DeviceStatus { get; set; } = SmsDeviceStatus.Ready;
        /// <summary>Host hook: recipients whose send throws.</summary>
        public readonly HashSet<string> FailingRecipients = new HashSet<string>();
        /// <summary>Host hook: the messages sent, in order.</summary>
        public readonly List<(string To, string Body)> Outbox = new List<(string To, string Body)>();

        public static IAsyncOperation<SmsDevice> GetDefaultAsync() => AsyncInfo.Run(() =>
            Host ?? throw new InvalidOperationException("No SMS device."));

        public SendSmsMessageOperation SendMessageAsync(ISmsMessage message) => new SendSmsMessageOperation(() =>
        {
            var text = (SmsTextMessage)message;
            lock (Outbox)
            {
                if (FailingRecipients.Contains(text.To ?? "")) throw new InvalidOperationException("The message could not be sent to " + text.To);
                Outbox.Add((text.To, text.Body));
            }
        });
    }
}

namespace Windows.Devices.Input
{
    public sealed class KeyboardCapabilities
    {
        /// <summary>Host hook: 1 when a keyboard is attached, else 0.</summary>
        public static int HostKeyboardPresent = 1;
        public int KeyboardPresent => HostKeyboardPresent;
    }

    public sealed class TouchCapabilities
    {
        /// <summary>Host hook: 1 when touch input is present, else 0.</summary>
        public static int HostTouchPresent = 0;
        public int TouchPresent => HostTouchPresent;
    }
}

namespace Windows.Security.ExchangeActiveSyncProvisioning
{
    public sealed class EasClientDeviceInformation
    {
        /// <summary>Host hook: the operating system name.</summary>
        public static string HostOperatingSystem = "WINDOWS";
        /// <summary>Host hook: the manufacturer name.</summary>
        public static string HostSystemManufacturer = "Stand-in";
        public string OperatingSystem => HostOperatingSystem;
        public string SystemManufacturer => HostSystemManufacturer;
    }
}
