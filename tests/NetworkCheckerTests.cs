/*
 * Runs NetworkChecker.DisplayNicConfiguration under named network scenarios and asserts on the
 * report it prints to the console. Each test goes through Check, which confirms that LAN_SCENARIO
 * names the expected scenario, captures console output and sets the address the checker pings as
 * its internet target. The console writer and that address are process-wide static state, so every
 * call resets both before running the check. The Trait category on each test repeats its scenario
 * name.
 */
using System;
using System.IO;
using BC_Health_checker.Classes;
using Xunit;

namespace BC_Health_checker.Tests
{
    // Each test runs inside its scenario of the stand-in network (stubs/lan.sh), as tests/run starts
    // it, and never in this machine's own network.
    public class NetworkCheckerTests
    {
        static string Check(string scenario, string internet_address)
        {
            // Fails at once when the test runs outside its scenario, so a wrong network never
            // yields a misleading pass or fail.
            Assert.Equal(scenario, Environment.GetEnvironmentVariable("LAN_SCENARIO"));
            StringWriter output = new StringWriter();
            Console.SetOut(output);
            // This is a static field shared by all tests, so setting it on every call keeps one
            // test's address from leaking into the next.
            NetworkChecker.internet_address = internet_address;

            NetworkChecker.DisplayNicConfiguration();

            return output.ToString();
        }

        [Fact, Trait("Category", "healthy")]
        public void Healthy_network_passes_gateway_internet_and_dns()
        {
            string output = Check("healthy", "10.200.0.1");

            // The patterns use \.+ because the report pads each label with a run of dots before
            // the colon.
            Assert.Matches(@"\neth0\n  NIC IP OR DOWN \.+ : Up\n", output);
            Assert.Matches(@"IPv4 Addresses \.+ : 10\.200\.0\.2\n  IPv4 Subnet \.+ : 255\.255\.255\.0\n", output);
            Assert.Matches(@"Gateway Addresses \.+ : 10\.200\.0\.1\n  IP within Gateway Subnet\.+ : True\n  Gateway Online \.+ : Success\n", output);
            Assert.Contains("Reaching internet: Success.", output);
            Assert.Contains("Testing DNS: Success.", output);
            Assert.Contains("There seems to be no problem with your internet connection.", output);
        }

        [Fact, Trait("Category", "healthy")]
        public void Unanswered_internet_address_fails_the_ping_and_skips_dns()
        {
            string output = Check("healthy", "10.200.0.99");

            Assert.Contains("Reaching internet: Fail.", output);
            Assert.Contains("Ping not working.", output);
            Assert.DoesNotContain("Testing DNS", output);
        }

        [Fact, Trait("Category", "no-dns")]
        public void Missing_name_fails_the_dns_test()
        {
            string output = Check("no-dns", "10.200.0.1");

            Assert.Contains("Reaching internet: Success.", output);
            Assert.Contains("Testing DNS: Fail.", output);
            Assert.Contains("DNS not working.", output);
        }

        [Fact, Trait("Category", "gateway-down")]
        public void Silent_gateway_in_the_subnet_blames_the_router()
        {
            string output = Check("gateway-down", "10.200.0.1");

            Assert.Matches(@"IP within Gateway Subnet\.+ : True\n  Gateway Online \.+ : Fail\n", output);
            Assert.Contains("Gateway is not reachable.", output);
            Assert.Contains("Check if your router or gateway is up or down.", output);
            // With the gateway silent, no internet line appears in the report.
            Assert.DoesNotContain("Reaching internet", output);
        }

        [Fact, Trait("Category", "wrong-subnet")]
        public void Gateway_outside_the_subnet_blames_the_ip_configuration()
        {
            string output = Check("wrong-subnet", "10.200.0.1");

            Assert.Matches(@"Gateway Addresses \.+ : 10\.201\.0\.1\n  IP within Gateway Subnet\.+ : False\n", output);
            Assert.Contains("Gateway is not reachable.", output);
            Assert.Contains("Your IP does not match your gateways subnet?", output);
        }

        [Fact, Trait("Category", "no-nic")]
        public void Adapter_turned_off_reports_no_nic()
        {
            string output = Check("no-nic", "10.200.0.1");

            Assert.Matches(@"\neth0\n  NIC IP OR DOWN \.+ : Down\n", output);
            Assert.Contains("No physical NIC is turned on?", output);
            // With the adapter down, the report blames the NIC alone and not the gateway.
            Assert.DoesNotContain("Gateway is not reachable.", output);
        }

        [Fact, Trait("Category", "second-gateway-down")]
        public void Silent_gateway_of_a_later_adapter_does_not_undo_the_answering_one()
        {
            string output = Check("second-gateway-down", "10.200.0.1");

            Assert.Matches(@"Gateway Addresses \.+ : 10\.210\.0\.1\n  IP within Gateway Subnet\.+ : True\n  Gateway Online \.+ : Fail\n", output);
            // One answering gateway is enough: the second adapter's failed gateway is listed but
            // does not trigger the unreachable-gateway verdict.
            Assert.DoesNotContain("Gateway is not reachable.", output);
            Assert.Contains("There seems to be no problem with your internet connection.", output);
        }
    }
}
