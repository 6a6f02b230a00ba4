/*
 * Event arguments carrying a single string, given at construction and still settable afterwards.
 */
using System;
namespace TorroVik.Utils.ArcSensor.SetupArcSensorWizardModelDetail.RCompensationDetail
{
    public class CalcEventArgs: EventArgs
    {
        public string Data { get; set; }

        public CalcEventArgs(string data)
        {
            Data = data;
        }
    }
}
