/*
 * Keeps an ordered list of AppServerParameter objects whose names are unique regardless of case.
 * AppServer.execute walks it by index, so insertion order decides each parameter's position in the
 * procedure call.
 */
using System;
using System.Collections.Generic;

namespace AppServerLibrary
{
    public class AppServerParameterCollection
    {
        private List<AppServerParameter> _parameters = new List<AppServerParameter>();
        public int count { get { return this._parameters.Count; } }
        
        public AppServerParameter getParamByName(string paramName)
        {
            foreach (AppServerParameter p in this._parameters)
            {
                // Names are compared through ToLower, so "Id" and "ID" match. Both the stored name
                // and the argument must be non-null for this comparison to run.
                if (p.paramName.ToLower() == paramName.ToLower())
                    return p;
            }

            return null;
        }

        /// <summary>
        /// Goes through addParam, so a duplicate name throws here too; the returned object is the
        /// same instance that is stored.
        /// </summary>
        public AppServerParameter createParameter(string paramName, AppServerParameterDataType paramDataType, AppServerParameterType paramType)
        {
            AppServerParameter p = new AppServerParameter();
            p.paramName = paramName;
            p.paramType = paramType;
            p.paramDataType = paramDataType;

            this.addParam(p);

            return p;
        }

        public void deleteParam(string paramName)
        {
            AppServerParameter p = this.getParamByName(paramName);

            // Deleting a name that isn't present throws instead of doing nothing.
            if (p == null)
                throw new Exception("Param doesn't exist!");

            try
            {
                this._parameters.Remove(p);                
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        public void addParam(AppServerParameter param)
        {  
            if (this.getParamByName(param.paramName) != null)
            {
                throw new Exception("Parameter already exists!");
            }

            this._parameters.Add(param);
        }

        /// <summary>
        /// An unknown name gives null, unlike the int indexer, which rethrows the list's exception
        /// for a bad index.
        /// </summary>
        public AppServerParameter this[string paramName] { get { return this.getParamByName(paramName);} }
        public AppServerParameter this[int index]
        { 
            get 
            {
                try
                {
                    return this._parameters[index];
                }
                catch(Exception e)
                {
                    throw e;
                }
            } 
        }

        public void clear()
        {
            this._parameters.Clear();
        }
    }
}
