/*
 * Gives the whole process one shared PowerShell runspace with the Exchange admin snap-in loaded,
 * reached through the static Instance. The RunspaceInvoke overloads run a script string through a
 * RunspaceInvoke object bound to that runspace. The PipelineInvoke overloads chain Command objects
 * into a fresh pipeline on the same runspace and dispose that pipeline afterwards. Whichever
 * family is called first opens the runspace, and later calls reuse it. Dispose closes it and
 * clears both fields, so the next call builds a new one.
 */
using System;
using System.Reflection;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using System.IO;
using System.Collections.ObjectModel;
using System.Collections;
using System.Collections.Generic;
using VssBackup;
using NLog;

namespace ExchangeCommands
{
    public sealed class ExchangeShellWrapper
    {
        #region Singleton Pattern Stuff

        /// <summary>
        /// Created eagerly by the static initializer, but the constructor does no work, so the
        /// runspace only opens on the first invocation.
        /// </summary>
        private static readonly ExchangeShellWrapper instance = new ExchangeShellWrapper();

        private ExchangeShellWrapper() { }

        public static ExchangeShellWrapper Instance
        {
            get
            {
                return instance;
            }
        }
        #endregion

        #region Runspace and Invocation

        private RunspaceConfiguration rc;
        private Runspace r;
        private RunspaceInvoke ri;
        
        private void InitializeRunspace()
        {
            // Registered before the snap-in is added, so any Exchange assembly that the load
            // cannot find is looked up by AssemblyResolver.
            AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(AssemblyResolver);

            rc = RunspaceConfiguration.Create();

            PSSnapInException snapInEx;

            rc.AddPSSnapIn("Microsoft.Exchange.Management.PowerShell.Admin", out snapInEx);

            // A non-null snap-in exception is fatal: its message goes to the console and the
            // exception is thrown before r is assigned, so a later call tries again.
            if (snapInEx != null)
            {
                Console.Write(snapInEx.Message);
                throw snapInEx;
            }

            r = RunspaceFactory.CreateRunspace(rc);
            r.Open();
        }

        private void InitializeRunspaceInvoke()
        {
            // Reuses a runspace that PipelineInvoke may already have opened instead of creating a
            // second one.
            if (r == null)
            {
                InitializeRunspace();
            }
            
            ri = new RunspaceInvoke(r);
        }

        public ICollection<PSObject> RunspaceInvoke(string EMSCommand)
        {
            if (ri == null)
            {
                InitializeRunspaceInvoke();
            }

            return ri.Invoke(EMSCommand);
        }

        public ICollection<PSObject> RunspaceInvoke(string EMSCommand, IEnumerable input)
        {
            if (ri == null)
            {
                InitializeRunspaceInvoke();
            }

            return ri.Invoke(EMSCommand, input);
        }

        public ICollection<PSObject> RunspaceInvoke(string EMSCommand, out IList errors)
        {
            // Forwards with null input to the overload that also collects errors.
            return RunspaceInvoke(EMSCommand, null, out errors);
        }

        public ICollection<PSObject> RunspaceInvoke(string EMSCommand, IEnumerable input, out IList errors)
        {
            if (ri == null)
            {
                InitializeRunspaceInvoke();
            }

            return ri.Invoke(EMSCommand, input, out errors);
        }

        #endregion

        #region Pipeline and Command

        public ICollection<PSObject> PipelineInvoke(Collection<Command> EMSCommands, out PipelineReader<object> Errors)
        {
            if (r == null)
            {
                InitializeRunspace();
            }

            Pipeline plCommand = r.CreatePipeline();

            // Commands are added in collection order, so each one receives the output of the one
            // before it.
            foreach (Command cStandall in EMSCommands)
            {
                plCommand.Commands.Add(cStandall);
            }

            ICollection<PSObject> rslt;
            try
            {
                rslt = plCommand.Invoke();
                // Errors is only assigned once Invoke returns; if Invoke throws, the exception
                // propagates after the finally block disposes the pipeline.
                Errors = plCommand.Error;
            }
            finally
            {
                plCommand.Dispose();
            }
            plCommand = null;

            return rslt;
        }

        public ICollection<PSObject> PipelineInvoke(Collection<Command> EMSCommands)
        {
            if (r == null)
            {
                InitializeRunspace();
            }

            Pipeline plCommand = r.CreatePipeline();

            foreach (Command cStandall in EMSCommands)
            {
                plCommand.Commands.Add(cStandall);
            }           

            try
            {
                return plCommand.Invoke();
            }
            finally
            {
                plCommand.Dispose();
            }
        }
                
        public ICollection<PSObject> PipelineInvoke(Command EMSCommand, out PipelineReader<object> Errors)
        {
            if (r == null)
            {
                InitializeRunspace();
            }

            Pipeline plCommand = r.CreatePipeline();
            plCommand.Commands.Add(EMSCommand);
            ICollection<PSObject> rslt;
            try
            {
                rslt = plCommand.Invoke();
                Errors = plCommand.Error;
            }
            finally
            {
                plCommand.Dispose();
            }
            plCommand = null;

            return rslt;
        }

        public ICollection<PSObject> PipelineInvoke(Command EMSCommand)
        {
            if (r == null)
            {
                InitializeRunspace();
            }

            Pipeline plCommand = r.CreatePipeline();
            plCommand.Commands.Add(EMSCommand);

            try
            {
                return plCommand.Invoke();
            }
            finally
            {
                plCommand.Dispose();
            }
        }

        #endregion

        

        /// <summary>
        /// Expects a runspace to have been opened, because r is closed without a null check;
        /// clearing ri as well makes the next call rebuild both.
        /// </summary>
        public void Dispose()
        {
            r.Close();
            ri = null;
            r = null;
        }        

        /// <summary>
        /// Only names containing the Exchange prefix are handled. The simple name before the first
        /// comma becomes a file in the fixed bin folder, e.g. 'Microsoft.Exchange.Data,
        /// Culture=neutral' loads 'C:\Program Files\Microsoft\Exchange
        /// Server\bin\Microsoft.Exchange.Data.dll'. Returning null leaves other failed loads
        /// unresolved.
        /// </summary>
        static Assembly AssemblyResolver(object p, ResolveEventArgs args)
        {
            if (args.Name.Contains("Microsoft.Exchange"))
            {
                string Path = @"C:\Program Files\Microsoft\Exchange Server\bin\";
                return Assembly.LoadFrom(System.IO.Path.Combine(Path, args.Name.Split(',')[0] + ".dll"));
            }
            else
            {
                return null;
            }
        }
    }
}
