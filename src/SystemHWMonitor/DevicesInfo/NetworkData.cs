/*
 * A plain container for one network adapter's settings, kept as display strings plus a DHCP flag.
 * Every property is a simple get/set over its own field, with no validation and no change
 * notification. Callers fill it field by field and read the values back for display.
 */
using System;
using System.Net;
using System.Net.NetworkInformation;
using System.Management;

namespace SystemHWMonitor.DevicesInfo
{
    public class NetworkData
    {
        /// <summary>
        /// Fills most text fields with "Not applicable" and turns DHCP off, so a display shows
        /// placeholders for anything never assigned. IPAddress, IPSubnet, Domain and SettingId get
        /// no default and stay null until set.
        /// </summary>
        public NetworkData()
        {
            DefaultGateway = "Not applicable";
            DnsServer = "Not applicable";
            DhcpEnabled = false;
            DhcpServer = "Not applicable";
            DnsHostName = "Not applicable";
            MacAddress = "Not applicable";
            AdaptorName = "Not applicable";
            DhcpLeaseObtained = "Not applicable";
            DhcpLeaseExpires = "Not applicable";
            AdaptorType = "Not applicable";
            // The IPv6 field gets its own fixed placeholder text instead of "Not applicable".
            IP6Address = ";;1";
        }

        String ipAddress;
        String ip6Address;
        String ipSubnet;
        String defaultGateway;
        String dnsServer;
        bool dhcpEnabled;
        String dhcpServer;
        String dnsHostName;
        String macAddress;
        String adaptorName;
        String dhcpLeaseObtained;
        String dhcpLeaseExpires;
        String adaptorType;
        String domain;
        String settingId;

        public String IPAddress
        {
            get { return ipAddress; }
            set { ipAddress = value; }
        }

        public String IP6Address
        {
            get { return ip6Address; }
            set { ip6Address = value; }
        }
        public String IPSubnet
        {
            get { return ipSubnet; }
            set { ipSubnet = value; }
        }
        public String DefaultGateway
        {
            get { return defaultGateway; }
            set { defaultGateway = value; }
        }
        public String DnsServer
        {
            get { return dnsServer; }
            set { dnsServer = value; }
        }
        /// <summary>
        /// DhcpEnabled is the only non-text value. The DHCP server and lease fields keep their
        /// placeholders, whatever this flag says, unless a caller sets them.
        /// </summary>
        public bool DhcpEnabled
        {
            get { return dhcpEnabled; }
            set { dhcpEnabled = value; }
        }
        public String DhcpServer
        {
            get { return dhcpServer; }
            set { dhcpServer = value; }
        }
        public String DnsHostName
        {
            get { return dnsHostName; }
            set { dnsHostName = value; }
        }
        public String MacAddress
        {
            get { return macAddress; }
            set { macAddress = value; }
        }
        public String AdaptorName
        {
            get { return adaptorName; }
            set { adaptorName = value; }
        }
        /// <summary>
        /// Lease times are stored as preformatted strings, so no date parsing or comparison happens
        /// here.
        /// </summary>
        public String DhcpLeaseObtained
        {
            get { return dhcpLeaseObtained; }
            set { dhcpLeaseObtained = value; }
        }
        public String DhcpLeaseExpires
        {
            get { return dhcpLeaseExpires; }
            set { dhcpLeaseExpires = value; }
        }
        public String AdaptorType
        {
            get { return adaptorType; }
            set { adaptorType = value; }
        }
        /// <summary>
        /// Domain has no default and reads as null until assigned.
        /// </summary>
        public String Domain
        {
            get { return domain; }
            set { domain = value; }
        }
        public String SettingId
        {
            get { return settingId; }
            set { settingId = value; }
        }
    }
}
