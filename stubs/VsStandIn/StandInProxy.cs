// Stands in for the host, Visual Studio: hands each call on an automation interface to the
// public member of the same name and argument count on a plain stand-in object.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;

namespace VsStandIn
{
    public class StandInProxy : DispatchProxy
    {
        private static ConditionalWeakTable<object, Dictionary<Type, object>> mProxies =
            new ConditionalWeakTable<object, Dictionary<Type, object>>();

        private object mTarget;

        /// <summary>
        /// The one proxy of oTarget for the interface type, made on first use.
        /// </summary>
        public static object For(object oTarget, Type type)
        {
            Dictionary<Type, object> proxies = mProxies.GetOrCreateValue(oTarget);
            object oProxy;
            if (!proxies.TryGetValue(type, out oProxy))
            {
                MethodInfo create = typeof(DispatchProxy).GetMethod("Create").MakeGenericMethod(type, typeof(StandInProxy));
                oProxy = create.Invoke(null, null);
                ((StandInProxy)oProxy).mTarget = oTarget;
                proxies[type] = oProxy;
            }
            return oProxy;
        }

        public static T For<T>(object oTarget)
        {
            return (T)For(oTarget, typeof(T));
        }

        public static object Unwrap(object oValue)
        {
            StandInProxy proxy = oValue as StandInProxy;
            return (proxy == null) ? oValue : proxy.mTarget;
        }

        protected override object Invoke(MethodInfo targetMethod, object[] args)
        {
            object[] aArgs = new object[args.Length];
            for (int i = 0; i < args.Length; i++)
                aArgs[i] = Unwrap(args[i]);

            // get_X and set_X go to the property X, the rest to the method of the same name
            string sName = targetMethod.Name;
            PropertyInfo prop = null;
            if (sName.StartsWith("get_") || sName.StartsWith("set_"))
                prop = mTarget.GetType().GetProperty(sName.Substring(4));
            MethodInfo method = (prop != null) ? (sName[0] == 'g' ? prop.GetGetMethod() : prop.GetSetMethod()) : null;
            if (prop == null)
            {
                foreach (MethodInfo m in mTarget.GetType().GetMethods())
                {
                    if (m.Name == sName && m.GetParameters().Length == args.Length)
                        method = m;
                }
            }
            if (method == null)
                throw new NotSupportedException(targetMethod.DeclaringType.Name + "." + sName + " is not in the stand-in");

            object oResult = null;
            try
            {
                oResult = method.Invoke(mTarget, aArgs);
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }

            // an interface comes back as the proxy of the stand-in object
            Type returnType = targetMethod.ReturnType;
            if (oResult != null && returnType.IsInterface && !returnType.IsInstanceOfType(oResult))
                oResult = For(oResult, returnType);
            return oResult;
        }
    }
}
