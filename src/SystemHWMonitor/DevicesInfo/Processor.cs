/*
 * Holds processor details as plain properties backed by fields, with no logic or checks. The two
 * counts are ints that read 0 until set; clock speed, voltage, bus speed, family and the cache
 * sizes are text, so their units and format come from the values set.
 */
using System;

namespace SystemHWMonitor.DevicesInfo
{
    /// <summary>
    /// The processor and its caches, as GetCPUInfo reads them. The text fields stay null until
    /// they are read.
    /// </summary>
    public class Processor
    {
        String manufacturer;
        public String Manufacturer
        {
            get { return manufacturer; }
            set { manufacturer = value; }
        }
        String architecture;
        public String Architecture
        {
            get { return architecture; }
            set { architecture = value; }
        }
        String identifier;
        public String Identifier
        {
            get { return identifier; }
            set { identifier = value; }
        }
        String specification;
        public String Specification
        {
            get { return specification; }
            set { specification = value; }
        }
        String socket;
        public String Socket
        {
            get { return socket; }
            set { socket = value; }
        }
        /// <summary>
        /// NumberOfCores and NumberOfLogicalProcessors are set apart; nothing here relates them or
        /// checks one against the other.
        /// </summary>
        int numberOfCores;
        public int NumberOfCores
        {
            get { return numberOfCores; }
            set { numberOfCores = value; }
        }
        int numberOfLogicalProcessors;
        public int NumberOfLogicalProcessors
        {
            get { return numberOfLogicalProcessors; }
            set { numberOfLogicalProcessors = value; }
        }
        /// <summary>
        /// Text, not a number: the clock speed can't be compared or averaged without parsing it
        /// first.
        /// </summary>
        String currentClockSpeed;
        public String CurrentClockSpeed
        {
            get { return currentClockSpeed; }
            set { currentClockSpeed = value; }
        }
        String currentVoltage;
        public String CurrentVoltage
        {
            get { return currentVoltage; }
            set { currentVoltage = value; }
        }
        String busSpeed;
        public String BusSpeed
        {
            get { return busSpeed; }
            set { busSpeed = value; }
        }
        String family;
        public String Family
        {
            get { return family; }
            set { family = value; }
        }
        /// <summary>
        /// The three cache levels are independent strings; none is summed or compared here, so a
        /// total cache figure must be worked out by the caller from their text.
        /// </summary>
        String l1CacheSize;
        public String L1CacheSize
        {
            get { return l1CacheSize; }
            set { l1CacheSize = value; }
        }
        String l2CacheSize;
        public String L2CacheSize
        {
            get { return l2CacheSize; }
            set { l2CacheSize = value; }
        }
        String l3CacheSize;
        public String L3CacheSize
        {
            get { return l3CacheSize; }
            set { l3CacheSize = value; }
        }
    }
}
