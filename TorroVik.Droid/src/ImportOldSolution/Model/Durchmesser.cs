/*
 * Stores one diameter as a metric value together with an imperial value.
 */
using System;

namespace TorroVik.Droid.ImportOldSolution.Model
{
    public class Durchmesser
    {
        public double metrisch;
        public double imperial;

        public Durchmesser()
        {
        }
        public Durchmesser(double metrisch, double imperial)
        {
            this.metrisch = metrisch;
            this.imperial = imperial;
        }
        /// <summary>
        /// Double.Parse uses the current culture, so "1.2" and "1,2" can parse differently by
        /// locale; text it cannot parse throws FormatException, and null throws
        /// ArgumentNullException.
        /// </summary>
        public Durchmesser(String metrisch, String imperial)
        {
            this.metrisch = Double.Parse(metrisch);
            this.imperial = Double.Parse(imperial);
        }
        public double getImperial()
        {
            return imperial;
        }

        public void setImperial(double imperial)
        {
            this.imperial = imperial;
        }

        public double getMetrisch()
        {
            return metrisch;
        }

        public void setMetrisch(double metrisch)
        {
            this.metrisch = metrisch;
        }
    }
}
