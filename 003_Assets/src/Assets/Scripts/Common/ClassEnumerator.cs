/*
 * Gathers, during construction, the types that carry a given attribute, searching either one
 * assembly or every assembly loaded in the current AppDomain. A type must also be assignable to
 * InterfaceType when one is given. Abstract types are dropped unless bIgnoreAbstract is false.
 * Matches collect in Results, which callers read through results once the constructor returns.
 * Failures are logged with Debug.LogError rather than thrown, so a caller can get a partial or
 * empty list.
 */
using System;
using System.Reflection;
using UnityEngine;

namespace Assets.Scripts.Common
{
    public class ClassEnumerator
    {
        /// <summary>
        /// Filled only by CheckInAssembly during construction, in the order GetTypes returns the
        /// types.
        /// </summary>
        protected ListView<Type> Results = new ListView<Type>();
        private Type AttributeType;
        private Type InterfaceType;

        public ClassEnumerator(Type InAttributeType, Type InInterfaceType, Assembly InAssembly,
            bool bIgnoreAbstract = true, bool bInheritAttribute = false, bool bShouldCrossAssembly = false)
        {
            AttributeType = InAttributeType;
            InterfaceType = InInterfaceType;
            try
            {
                //如果需要跨程序集，则查找所有dll
                if (bShouldCrossAssembly)
                {
                    Assembly[] asses = AppDomain.CurrentDomain.GetAssemblies();
                    if (asses != null)
                    {
                        for (int i = 0; i < asses.Length; i++)
                        {
                            // Each assembly gets its own try, so one whose types cannot be loaded
                            // is logged and skipped while the rest are still scanned.
                            Assembly ass = asses[i];
                            try
                            {
                                CheckInAssembly(ass, bIgnoreAbstract, bInheritAttribute);
                            }
                            catch (Exception assEx)
                            {
                                Debug.LogError("Error in enumerate classes :" + assEx.Message);
                            }
                        }
                    }
                }
                else
                {
                    // InAssembly is read only here; in cross-assembly mode it is ignored.
                    CheckInAssembly(InAssembly, bIgnoreAbstract, bInheritAttribute);
                }
            }
            catch (Exception ex)
            {
                Debug.LogError("Error in enumerate classes :" + ex.Message);
            }
        }

        public ListView<Type> results
        {
            get { return Results; }
        }

        protected void CheckInAssembly(Assembly InAssembly, bool bInIgnoreAbstract, bool bInInheritAttribute)
        {
            Type[] types = InAssembly.GetTypes();
            if (types != null)
            {
                for (int i = 0; i < types.Length; i++)
                {
                    // A null InterfaceType turns off the interface filter; otherwise tp must be
                    // InterfaceType itself or implement or derive from it.
                    Type tp = types[i];

                    //如果不指定或者指定并符合类型，则加入检查尺
                    if (InterfaceType == null || (InterfaceType.IsAssignableFrom(tp)))
                    {
                        //如果捡查抽象类，或者不是抽象类，则加入尺子
                        if (!bInIgnoreAbstract || (bInIgnoreAbstract && !tp.IsAbstract))
                        {
                            // Reached for abstract types only when bInIgnoreAbstract is false, and
                            // interfaces count as abstract. bInInheritAttribute is
                            // GetCustomAttributes' inherit flag, so when true an attribute
                            // declared on a base class also makes a derived type match.
                            bool bIsAttributeExisted =
                                tp.GetCustomAttributes(AttributeType, bInInheritAttribute).Length > 0;
                            if (bIsAttributeExisted)
                            {
                                Results.Add(tp);
                            }
                        }
                    }
                }
            }
        }
    }
}
