/*
 * Checks the machine's network path step by step and prints each result in green or red.
 * DisplayNicConfiguration lists every adapter's settings and addresses and pings each adapter's
 * gateway. It leaves two static flags, ip_in_gateway_subnet and gateway_status, and reads them to
 * choose an error box or to go on. Going on calls Can_I_ping, which pings internet_address; only
 * if that succeeds does it call Try_dns to resolve a host name and print the final verdict. Each
 * ping and lookup catches its own exceptions and reports them as a failure.
 */
using System;
using System.Linq;
using System.Net;    // For Dns and IPAddress
using System.Net.NetworkInformation; // For Ping classes
using System.Net.Sockets; // For AddressFamily

// Get information about the status of nics
//
// https://docs.microsoft.com/en-us/dotnet/api/system.net.networkinformation.networkinterface?view=netcore-3.1


namespace BC_Health_checker.Classes
{
    class NetworkChecker
    {
        /// <summary>
        /// Written only in DisplayNicConfiguration, from adapters that have a gateway, and read
        /// after its adapter loop to word the gateway error. Being static, it starts false.
        /// </summary>
        static bool ip_in_gateway_subnet;
        /// <summary>
        /// After the adapter loop it is also raised when any gateway answered, and a false value
        /// stops the run before the internet test. If no adapter has a gateway, it stays false, so
        /// the gateway box appears, and the still-false subnet flag selects the IP mismatch
        /// wording.
        /// </summary>
        static bool gateway_status;
        // The address the internet check pings; the program's first argument replaces it.
        public static string internet_address = "8.8.8.8";

        /// <summary>
        /// Pings internet_address once, and the result counts as working unless Send throws or the
        /// reply status is anything but Success. On success it hands over to Try_dns; otherwise it
        /// prints the no-internet box and the chain ends.
        /// </summary>
        public static void Can_I_ping()
        {
            
            using Ping pingSender = new Ping();
            PingReply  reply = null;
            bool workingping = true;

            try
            {
                // Send the ping and wait for the response.
                reply = pingSender.Send(internet_address);
            }
            catch      // Discarding the exception
            {
                // also can be called via PingException, but it is
                // not specific enough. It will also be thrown when there
                // is TTL issue on the remote host.
                workingping = false;
            }

            // A null reply means Send threw and workingping is already false, so only a reply that
            // arrived is checked here.
            if (reply != null && reply.Status != IPStatus.Success)
            {
                // This can be caused when pinging sites that have security rules.
                // Example of reply here is TtlExpired.
                workingping = false;
            }
                     
            Console.ForegroundColor = workingping ? ConsoleColor.Green : ConsoleColor.Red;
            string reply_statement = workingping ? "Success." : "Fail.";
            Console.WriteLine("Reaching internet: {0}\n", reply_statement);

            if (workingping)
            {
                Try_dns();
            }
            else
            {
                ConsolePrinter.MessageBox("Ping not working.\nYou can't reach the internet.\nThe problem might be at your internet provider?", ConsoleColor.Red);
            }


            Console.ResetColor();
        }

        /// <summary>
        /// Resolves a fixed host name. The lookup fails when GetHostEntry throws or returns an
        /// empty address list. The green or red box printed here is the last message of a full run.
        /// </summary>
        public static void Try_dns()
        {
            IPAddress[] addresses = null;
            bool workingdns = true;
            
            try
            {
                // Get addresses from DNS:
                addresses = Dns.GetHostEntry("www.google.com").AddressList;
            }
            catch
            {
                workingdns = false;
            }

            // addresses is null only after an exception, which has already cleared workingdns; an
            // empty list from a call that succeeded is also a failure.
            if (addresses != null && addresses.Length == 0)
            {
                workingdns = false;
            }
            
            Console.ForegroundColor = workingdns ? ConsoleColor.Green : ConsoleColor.Red;
            string reply_statement = workingdns ? "Success." : "Fail.";
            Console.WriteLine("Testing DNS: {0}\n", reply_statement);
            

            if (workingdns)
            {
                ConsolePrinter.MessageBox("There seems to be no problem with your internet connection.", ConsoleColor.Green);
            }
            else
            {
                ConsolePrinter.MessageBox("DNS not working.\nYou can reach the internet, but only by IP.\nPlease check your DNS configuration.", ConsoleColor.Red);
            }


            Console.ResetColor();
        }

        /// <summary>
        /// Walks every adapter and prints its status, DNS and IPv4 settings, addresses and gateway
        /// results, counting the adapters whose status is Up. Afterwards, fewer than two Up
        /// adapters prints a cable or WIFI box and returns, and no answering gateway prints a
        /// gateway box and returns. Otherwise the internet test follows.
        /// </summary>
        public static void DisplayNicConfiguration()
        {
            Console.ForegroundColor = ConsoleColor.Green;
            Console.WriteLine("Checking Network Interfaces:");
            Console.ResetColor();

            int nic_is_on = 0;
            // Set once any adapter's gateway answers, whatever the adapters after it report.
            bool gateway_answered = false;

            NetworkInterface[] nics = NetworkInterface.GetAllNetworkInterfaces();

            // An empty list skips the loop and leaves nic_is_on at zero, so the no-NIC box follows
            // this warning.
            if (nics.Length == 0)
            {
                Console.ForegroundColor = ConsoleColor.Red;
                Console.WriteLine("NO NIC DETECTED?");
                Console.ResetColor();
            }

            foreach (NetworkInterface adapter in nics)
            {
                // These are reset per adapter. If no plain IPv4 address is found they stay empty,
                // and the subnet check then fails on the part count.
                string saved_ip = "";
                string saved_subnet = "";
                string saved_gateway = "";

                IPInterfaceProperties properties = adapter.GetIPProperties();
                IPv4InterfaceProperties ipInterfaceProperties = null;
                try
                {
                    // The value stays null on failure, so the IPv4 lines below use ?. and print an
                    // empty value instead of throwing.
                    ipInterfaceProperties = properties.GetIPv4Properties();
                }
                catch (NetworkInformationException)
                {
                    // An adapter without IPv4, such as an IPv6 tunnel, has no IPv4 properties to show.
                }

                IPv4InterfaceStatistics ipStats = adapter.GetIPv4Statistics();

                Console.WriteLine();
                Console.WriteLine(adapter.Description);

                if (adapter.OperationalStatus == OperationalStatus.Up)
                {
                    nic_is_on++;
                    Console.ForegroundColor = ConsoleColor.Green;
                    Console.WriteLine("  NIC IP OR DOWN .......................... : {0}", adapter.OperationalStatus);
                    Console.ResetColor();
                }
                else
                {
                    Console.ForegroundColor = ConsoleColor.Red;
                    Console.WriteLine("  NIC IP OR DOWN .......................... : {0}", adapter.OperationalStatus);
                    Console.ResetColor();
                }

                Console.WriteLine("  DNS suffix .............................. : {0}", properties.DnsSuffix);
                Console.WriteLine("  DNS enabled ............................. : {0}", properties.IsDnsEnabled);
                // This line is read only on Windows, so other platforms print no such line.
                if (OperatingSystem.IsWindows())
                {
                    Console.WriteLine("  Dynamically configured DNS .............. : {0}", properties.IsDynamicDnsEnabled);
                }

                Console.WriteLine("  Index ................................... : {0}", ipInterfaceProperties?.Index);
                Console.WriteLine("  MTU ..................................... : {0}", ipInterfaceProperties?.Mtu);
                if (OperatingSystem.IsWindows())
                {
                    Console.WriteLine("  APIPA active ............................ : {0}", ipInterfaceProperties?.IsAutomaticPrivateAddressingActive);
                    Console.WriteLine("  APIPA enabled ........................... : {0}", ipInterfaceProperties?.IsAutomaticPrivateAddressingEnabled);
                    Console.WriteLine("  DHCP enabled ............................ : {0}", ipInterfaceProperties?.IsDhcpEnabled);
                }
                Console.WriteLine("  Forwarding enabled ...................... : {0}", ipInterfaceProperties?.IsForwardingEnabled);

                UnicastIPAddressInformationCollection uniCastIpAddressInformationCollection = properties.UnicastAddresses;
                GatewayIPAddressInformationCollection gateways = properties.GatewayAddresses;


                for (int i = 0; i < uniCastIpAddressInformationCollection.Count; i++)
                {
                    String ipaddr_string = uniCastIpAddressInformationCollection[i].Address.ToString();

                    // Classifies each unicast address by its text: a colon means IPv6, the
                    // 169.254. prefix is reported as APIPA, and anything else is taken as the
                    // adapter's IPv4 address.
                    if (ipaddr_string.Contains(":"))
                    {
                        Console.WriteLine("  IPv6 Addresses .......................... : {0}", ipaddr_string);
                    }
                    else if (ipaddr_string.StartsWith("169.254."))
                    {
                        Console.WriteLine("  APIPA Addresses ......................... : {0}", ipaddr_string);
                    }
                    else
                    {
                        Console.WriteLine("  IPv4 Addresses .......................... : {0}", ipaddr_string);
                        // When there are several IPv4 addresses, the last one and its mask are the
                        // ones kept for the gateway comparison.
                        saved_ip = ipaddr_string;

                        string saved_mask = uniCastIpAddressInformationCollection[i].IPv4Mask.ToString();
                        Console.WriteLine("  IPv4 Subnet ............................. : {0}", saved_mask);
                        saved_subnet = saved_mask;
                    }
                }



                // Adapters without a gateway leave both static flags and gateway_answered
                // untouched.
                if (gateways.Count > 0)
                {
                    using Ping pingSender = new Ping();

                    // Only the first IPv4 gateway, else the first gateway, is shown, compared and pinged.
                    string gw_address = (gateways.FirstOrDefault(gw => gw.Address.AddressFamily == AddressFamily.InterNetwork) ?? gateways[0]).Address.ToString();

                    Console.WriteLine("  Gateway Addresses ....................... : {0}", gw_address);
                    saved_gateway = gw_address;

                    // An IPv6 gateway written without dots splits into one part, so it compares as
                    // outside the subnet.
                    bool same_subnet = InSameSubnetIPv4(saved_ip, saved_gateway, saved_subnet);
                    Console.ForegroundColor = same_subnet ? ConsoleColor.Green : ConsoleColor.Red;
                    Console.WriteLine("  IP within Gateway Subnet................. : {0}", same_subnet);
                    Console.ResetColor();

                    PingReply reply = null;
                    bool workinggw = true;
                    // The last adapter with a gateway decides both flags, unless an earlier gateway
                    // answered.
                    ip_in_gateway_subnet = same_subnet;
                    gateway_status = true;

                    try
                    {
                        reply = pingSender.Send(gw_address);
                    }
                    catch      // Discarding the exception
                    {
                        // also can be called via PingException, but it is
                        // not specific enough. It will also be thrown when there
                        // is TTL issue on the remote host.
                        workinggw = false;
                        // A ping that throws also marks the IP as outside the gateway subnet, so
                        // the error box blames the IP configuration. A reply with a failed status
                        // keeps the subnet result and blames the router instead.
                        ip_in_gateway_subnet = false;
                        gateway_status = false;
                    }

                    if (reply != null && reply.Status != IPStatus.Success)
                    {
                        // This can be caused when pinging sites that have security rules.
                        // Example of reply here is TtlExpired.
                        workinggw = false;
                        gateway_status = false;
                    }
                    gateway_answered = gateway_answered || workinggw;
                    
                    
                    Console.ForegroundColor = workinggw ? ConsoleColor.Green : ConsoleColor.Red;
                    string reply_statement = workinggw ? "Success" : "Fail";
                    Console.WriteLine("  Gateway Online .......................... : {0}", reply_statement );
                    Console.ResetColor();
                }
                Console.WriteLine();
            }

            Console.WriteLine();
            // For example, adapter A's gateway answers, then adapter B's ping throws and clears
            // gateway_status. gateway_answered is still true, so the run goes on to the internet
            // test.
            gateway_status = gateway_status || gateway_answered;

            // For example, one Up adapter gives nic_is_on 1, so this box appears and no gateway or
            // internet result is judged.
            if (nic_is_on < 2)
            {
                ConsolePrinter.MessageBox("No physical NIC is turned on?\nCheck if your WIFI is turned off, or cable is plugged in correctly", ConsoleColor.Red);
                return;
                
            }
            else if (nic_is_on >= 2 && ! gateway_status)
            {
                string message = "Gateway is not reachable.\n";
                // This holds the last gateway adapter's result. It is false when no adapter had a
                // gateway, so that case gets the IP wording.
                if (!ip_in_gateway_subnet)
                {
                    message += "Your IP does not match your gateways subnet?\nPlease check your IP configuration";
                }
                else
                {
                    message += "Check if your router or gateway is up or down.";
                }
                
                ConsolePrinter.MessageBox(message, ConsoleColor.Red);
                return;
            }
            else
            {
                // Internet and DNS tests run only when at least two adapters are up and a gateway
                // answered.
                Can_I_ping();
            }


            // Reached only after the internet test, since both error branches return first.
            Console.WriteLine();
        }

        private static bool InSameSubnetIPv4(string uniaddr, string gatewayaddr, string subnetmask)
        {
            // Compares the network part of both addresses:
            // bitwise and of each address with the subnet mask.
            var uniAdrParts = uniaddr.Split(".");
            var gatewayAdrParts = gatewayaddr.Split(".");
            var subNetParts = subnetmask.Split(".");

            /* if either ip's aren't valid or subnet isn't valid 
             * then return false
             */
            if (uniAdrParts.Length != 4 || gatewayAdrParts.Length != 4 || subNetParts.Length != 4)
                return false;

            // Each masked octet is appended with a trailing dot, so comparing the two strings
            // compares them octet by octet.
            string ips1 = "";
            string ips2 = "";

            for (int i = 0; i < 4; i++)
            {
                var actual = uint.Parse(uniAdrParts[i]) & uint.Parse(subNetParts[i]);
                ips1 += actual.ToString() + ".";

                var wanted = uint.Parse(gatewayAdrParts[i]) & uint.Parse(subNetParts[i]);
                ips2 += wanted.ToString() + ".";
            }

            return ips1 == ips2;
        }
    }
}
