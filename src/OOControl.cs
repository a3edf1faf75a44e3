/*
 * Sends one dispatch command to the document currently open in an office suite reached through the
 * COM automation bridge. Main checks the two command-line arguments and passes them to OOCommand.
 * OOCommand gets the Desktop and DispatchHelper services through CreateUnoService and finds the
 * frame of the current document. It then calls executeDispatch, either with no properties or with
 * PropertyValue structs built by MakePropertyValue from "name^name|value^value" text. Every failed
 * check shows a message box and calls Tidyup, which ends the program. Each helper creates its own
 * ServiceManager object, so the methods share no state.
 */
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using System;
using System.Runtime.CompilerServices;

namespace OOControl
{
    [StandardModule]
    internal sealed class OOControl
    {
        [STAThreadAttribute]
        public static int Main(string[] CmdArgs)
        {
            // Both an action and a parameter string are required. Tidyup ends the process, so the
            // lines below never index into a short array.
            if (CmdArgs.GetLength(0) < 2)
            {
                Interaction.MsgBox("Invalid Input Params \r\n\'Action\' \'p1^p2|v1^v2\' ");
                Tidyup();
            }
            // The non-short-circuit "|" is harmless here because both indexes exist once the
            // length check has passed.
            if (string.IsNullOrEmpty(CmdArgs[0]) | string.IsNullOrEmpty(CmdArgs[1]))
            {
                Interaction.MsgBox("Invalid Params \r\nAction: " + CmdArgs[0] + "\r\nParams: " + CmdArgs[1]);
                Tidyup();
            }
            // The int that OOCommand returns becomes the process exit code.
            return OOControl.OOCommand(CmdArgs[0], CmdArgs[1]);
        }

        /// <summary>
        /// Creates a new ServiceManager, asks its bridge for an empty PropertyValue struct, and
        /// fills in Name and Value through late binding. OOCommand passes both as strings split
        /// from the parameter text.
        /// </summary>
        public static object MakePropertyValue(object cName, object uValue)
        {
            object oServiceManager = RuntimeHelpers.GetObjectValue(Interaction.CreateObject("com.sun.star.ServiceManager", ""));
            object oPropertyValue = RuntimeHelpers.GetObjectValue(NewLateBinding.LateGet(RuntimeHelpers.GetObjectValue(oServiceManager), null, "Bridge_GetStruct", new object[]
            {
        "com.sun.star.beans.PropertyValue"
            }, null, null, null));
            NewLateBinding.LateSet(RuntimeHelpers.GetObjectValue(oPropertyValue), null, "Name", new object[]
            {
        RuntimeHelpers.GetObjectValue(cName)
            }, null, null);
            NewLateBinding.LateSet(RuntimeHelpers.GetObjectValue(oPropertyValue), null, "Value", new object[]
            {
        RuntimeHelpers.GetObjectValue(uValue)
            }, null, null);
            return oPropertyValue;
        }

        /// <summary>
        /// Used after every failed check, so execution never continues after a reported error.
        /// </summary>
        public static void Tidyup()
        {
            ProjectData.EndApp();
        }

        /// <summary>
        /// The action is a command name without its ".uno:" prefix. The params text is either
        /// empty, which means no properties, or has the form "name^name|value^value".
        /// </summary>
        public static int OOCommand(string action, string @params)
        {
            // This is a one-element array whose only entry is null, not an empty array. It is the
            // property list sent when there are no params.
            object[] NoArgs = new object[1];
            object oDesktop = RuntimeHelpers.GetObjectValue(OOControl.CreateUnoService("com.sun.star.frame.Desktop"));
            object oHelper = RuntimeHelpers.GetObjectValue(OOControl.CreateUnoService("com.sun.star.frame.DispatchHelper"));
            // If no document is open, CurrentComponent is null: that is reported and the program ends.
            object oDoc = RuntimeHelpers.GetObjectValue(NewLateBinding.LateGet(RuntimeHelpers.GetObjectValue(oDesktop), null, "CurrentComponent", new object[0], null, null, null));
            if (oDoc == null)
            {
                Interaction.MsgBox("No Document Open \r\nAction: " + action);
                Tidyup();
            }
            // The dispatch is aimed at the frame of the current document's controller.
            object oDocFrame = RuntimeHelpers.GetObjectValue(NewLateBinding.LateGet(RuntimeHelpers.GetObjectValue(NewLateBinding.LateGet(RuntimeHelpers.GetObjectValue(oDoc), null, "getCurrentController", new object[0], null, null, null)), null, "getFrame", new object[0], null, null, null));
            // For example, "Save" becomes ".uno:Save".
            action = ".uno:" + action;
            int OOCommand;
            if (string.IsNullOrEmpty(@params))
            {
                // The arguments follow executeDispatch's order: frame, command URL, target frame
                // name, search flags and property list.
                object[] dispatchArgs = new object[]
                {
            RuntimeHelpers.GetObjectValue(oDocFrame),
            action,
            "",
            0,
            NoArgs
                };
                // This marks which arguments late binding may write back as ByRef. Only the frame,
                // URL and property list are marked.
                bool[] copyBack = new bool[]
                {
            true,
            true,
            false,
            false,
            true
                };
                object oResult = NewLateBinding.LateGet(RuntimeHelpers.GetObjectValue(oHelper), null, "executeDispatch", dispatchArgs, null, null, copyBack);
                if (copyBack[0])
                {
                    oDocFrame = RuntimeHelpers.GetObjectValue(dispatchArgs[0]);
                }
                if (copyBack[1])
                {
                    action = (string)Conversions.ChangeType(RuntimeHelpers.GetObjectValue(dispatchArgs[1]), typeof(string));
                }
                if (copyBack[4])
                {
                    NoArgs = (object[])Conversions.ChangeType(RuntimeHelpers.GetObjectValue(dispatchArgs[4]), typeof(object[]));
                }
                // Whatever executeDispatch returns is converted to an int, which becomes Main's
                // return value.
                OOCommand = Conversions.ToInteger(oResult);
            }
            else
            {
                string[] Parampairs = new string[2];
                string[] names;
                string[] vals;
                int i;
                object property;
                object[] oProperty;
                // Reads the current document and its frame again, in the same way as before the
                // branch.
                oDoc = RuntimeHelpers.GetObjectValue(NewLateBinding.LateGet(RuntimeHelpers.GetObjectValue(oDesktop), null, "CurrentComponent", new object[0], null, null, null));
                oDocFrame = RuntimeHelpers.GetObjectValue(NewLateBinding.LateGet(RuntimeHelpers.GetObjectValue(NewLateBinding.LateGet(RuntimeHelpers.GetObjectValue(oDoc), null, "getCurrentController", new object[0], null, null, null)), null, "getFrame", new object[0], null, null, null));
                // For "A^B|1^2", this gives Parampairs ["A^B","1^2"], names ["A","B"] and vals
                // ["1","2"].
                Parampairs = Strings.Split(@params, "|", -1, CompareMethod.Binary);
                names = Strings.Split(Parampairs[0], "^", -1, CompareMethod.Binary);
                vals = Parampairs.Length < 2 ? new string[0] : Strings.Split(Parampairs[1], "^", -1, CompareMethod.Binary);
                // Text with no "|", or with fewer values than names, is reported like other bad params.
                if (vals.Length < names.Length)
                {
                    Interaction.MsgBox("Invalid Params \r\nAction: " + action + "\r\nParams: " + @params);
                    Tidyup();
                }
                // One PropertyValue slot per name, so "A^B|1^2" gives two entries. Extra values
                // are ignored.
                oProperty = new object[names.Length];
                int Idx = 0;
                // imax is the last index of names, so the loop runs over indexes 0 through imax.
                // For "A^B|1^2", imax is 1 and it builds A=1 and B=2.
                int imax = Information.UBound(names, 1);
                i = Idx;
                while (i <= imax)
                {
                    property = RuntimeHelpers.GetObjectValue(OOControl.MakePropertyValue(names[i], vals[i]));
                    oProperty[i] = RuntimeHelpers.GetObjectValue(property);
                    // The checked addition throws on overflow instead of wrapping around.
                    i = checked(i + 1);
                }
                object[] dispatchArgs = new object[]
                {
            RuntimeHelpers.GetObjectValue(oDocFrame),
            action,
            "",
            0,
            oProperty
                };
                bool[] copyBack = new bool[]
                {
            true,
            true,
            false,
            false,
            true
                };
                // Same dispatch as in the no-params branch, but it sends the built PropertyValue
                // array.
                object oResult = NewLateBinding.LateGet(RuntimeHelpers.GetObjectValue(oHelper), null, "executeDispatch", dispatchArgs, null, null, copyBack);
                if (copyBack[0])
                {
                    oDocFrame = RuntimeHelpers.GetObjectValue(dispatchArgs[0]);
                }
                if (copyBack[1])
                {
                    action = (string)Conversions.ChangeType(RuntimeHelpers.GetObjectValue(dispatchArgs[1]), typeof(string));
                }
                if (copyBack[4])
                {
                    oProperty = (object[])Conversions.ChangeType(RuntimeHelpers.GetObjectValue(dispatchArgs[4]), typeof(object[]));
                }
                OOCommand = Conversions.ToInteger(oResult);
            }
            return OOCommand;
        }

        /// <summary>
        /// Each call creates a new ServiceManager and asks createInstance for the service by name.
        /// A copied-back argument changes only the local parameter, never the caller's variable.
        /// </summary>
        public static object CreateUnoService(object strServiceName)
        {
            object oServiceManager = RuntimeHelpers.GetObjectValue(Interaction.CreateObject("com.sun.star.ServiceManager", ""));
            object[] args = new object[]
            {
        RuntimeHelpers.GetObjectValue(strServiceName)
            };
            bool[] copyBack = new bool[]
            {
        true
            };
            object oUnoService = NewLateBinding.LateGet(RuntimeHelpers.GetObjectValue(oServiceManager), null, "createInstance", args, null, null, copyBack);
            if (copyBack[0])
            {
                strServiceName = RuntimeHelpers.GetObjectValue(args[0]);
            }
            return oUnoService;
        }
    }
}
