/*
 * Signs in one of two ways. With --flow it walks the step-wise authentication flow, answering each
 * requirement until IsAuthenticated is true. Otherwise it calls Login, and if that returns a
 * second-factor request, fills the request's fields and calls Login again with them. Both paths
 * then print the session details and log out. Answers come from the local Next function, which
 * takes queued command-line values first and then reads standard input.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using PsrApi.Data;
using PsrApi.Internals.AuthFlow.Data;

namespace PsrApiExample
{
    /// <summary>
    /// Signs in to a password server and shows what came back, then signs out.
    /// Usage: PsrApiExample [--flow] server database user password [value ...]
    /// Each further value answers the next request (a one-time password, a new password); missing
    /// ones are read from standard input; when that runs out, the example stops with exit code 1.
    /// </summary>
    public static class Program
    {
        public static async Task<int> Main(string[] args)
        {
            var flow = args.FirstOrDefault() == "--flow";
            // The queue skips the four positional arguments, plus the flag when present. "--flow
            // srv db u pw 123456" gives the queue [123456] and leaves args as [srv, db, u, pw].
            var values = new Queue<string>(args.Skip(flow ? 5 : 4));
            args = args.Skip(flow ? 1 : 0).ToArray();
            // Checked only after the flag is removed, so "--flow srv db u" is refused as well.
            if (args.Length < 4)
            {
                Console.Error.WriteLine("Usage: PsrApiExample [--flow] server database user password [value ...]");
                return 2;
            }

            var api = new PsrApi.PsrApi(args[0], null, () => Console.WriteLine("Session expired"));
            // Each call uses up one answer. A queued value is echoed after the prompt, so the
            // transcript looks the same as typed input.
            string Next(string prompt)
            {
                Console.Write(prompt + ": ");
                if (values.Count == 0)
                {
                    var line = Console.ReadLine();
                    // ReadLine returns null at end of input. Exit ends the process, so the return
                    // below only ever sees a real line.
                    if (line == null)
                    {
                        Console.Error.WriteLine("No more input for: " + prompt);
                        Environment.Exit(1);
                    }
                    return line;
                }
                Console.WriteLine(values.Peek());
                return values.Dequeue();
            }

            if (flow)
            {
                var authenticationFlow = api.CreateAuthenticationFlow(args[1], args[2]);
                await authenticationFlow.StartLogin();
                while (!authenticationFlow.IsAuthenticated)
                {
                    // Only the first of the possible requirements is ever tried on each round.
                    var requirement = authenticationFlow.GetNextRequirement().PossibleRequirements.First();
                    Console.WriteLine("Requirement: " + (requirement.AuthType ?? requirement.GetType().Name));
                    if (requirement is FillableGoogleAuthConfiguration google)
                    {
                        Console.WriteLine("Authenticator secret to set up: " + google.SecretBase32);
                    }

                    if (requirement is FillableChangePasswordAuthentication change)
                    {
                        change.NewPassword = Next("New password");
                        var check = change.CheckPolicy();
                        // A refused password skips Authenticate and restarts the loop, asking
                        // again for the next requirement.
                        if (!check.IsValid)
                        {
                            Console.WriteLine("Refused by the policy: " + string.Join(", ", check.Errors));
                            continue;
                        }
                    }

                    // Requirements that are not DynamicFillableAuthentication have no fields here,
                    // so they go to Authenticate unfilled.
                    foreach (var field in (requirement as DynamicFillableAuthentication)?.Fields ?? new List<AuthenticationField>())
                    {
                        // Password fields take the password from the command line; every other
                        // field is asked for by its key.
                        field.Value = requirement.IsPasswordAuthentication() ? args[3] : Next(field.Key);
                    }

                    await authenticationFlow.Authenticate(requirement);
                }
            }
            else
            {
                // A null result means no second factor is asked for, and the sign-in is already
                // complete.
                var request = await api.AuthenticationManager.Login(args[1], args[2], args[3]);
                if (request != null)
                {
                    Console.WriteLine("Second factor: " + request.DisplayName);
                    foreach (var field in request.RequiredFields)
                    {
                        // Fields are asked for in the order the request lists them, each prompted
                        // with its field type's name.
                        field.Value = Next(field.Type.ToString());
                    }

                    // The second Login repeats the same credentials and adds the filled fields.
                    await api.AuthenticationManager.Login(args[1], args[2], args[3], request.RequiredFields);
                }
            }

            Console.WriteLine("Session state: " + api.SessionState);
            Console.WriteLine("User: " + api.CurrentUser?.UserName);
            // The "u" format prints the expiry as year-month-day, hours, minutes, seconds and a
            // trailing Z. The null-conditional operators print an empty value when there is no
            // user or no expiry.
            Console.WriteLine("Session expires (UTC): " + api.SessionExpirationUtc?.ToString("u"));
            Console.WriteLine("Realtime connected: " + api.AuthenticationManager.IsRealtimeConnected());
            // The state is printed again after Logout to show its effect.
            await api.AuthenticationManager.Logout();
            Console.WriteLine("Signed out: " + api.SessionState);
            return 0;
        }
    }
}
