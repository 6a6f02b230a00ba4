/*
 * A numbered setting with its list of values; the JSON key "number" is read into the parameter
 * field.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace TorroVik.Droid.ImportOldSolution.Model
{
    public class Parameter
    {
        [JsonProperty("number")]
        public string parameter;
        public List<Double> values;

        public Parameter()
        {
        }

        /// <summary>
        /// Turns five known numbers into short labels, for example "1027" into "I"; any other
        /// number, or null, is returned unchanged.
        /// </summary>
        public String getParameter()
        {
            switch (parameter)
            {
                case "1026":
                    return "U";
                case "1027":
                    return "I";
                case "1028":
                    return "vD";
                case "1092":
                    return "arc";
                case "1025":
                    return "MaterialDicke";
                default:
                    return parameter;
            }

        }

        public void setParameter(String parameter)
        {
            this.parameter = parameter;
        }

        public List<double> getValues()
        {
            return values;
        }

        public void setValues(List<double> values)
        {
            this.values = values;
        }
    }
}
