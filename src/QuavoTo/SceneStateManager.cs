using UnityEngine;
using System;
using System.Collections.Generic;
using LitJson;

namespace QuavoTo
{
    // Commands -> State -> Module -> Object
    //
    public class SceneStateManager : SingletonMonoBehaviour<SceneStateManager>
    {
        #region Modules & State


        // Interface between Commands and individual module states
        internal static List<Module> m_modules;


        // The State objects
        private static State m_currentState;

        private static State m_appliedState;

        // A flag if we should force apply the state
        private static bool m_requestedApply;
        #endregion


        #region Registering Modules with the Controller

        /// <summary>
        /// Add a module to the manager's register
        /// </summary>
        public static void RegisterModule(Module module)
        {
            if (m_modules == null)
            {
                m_modules = new List<Module>();
            }
            if (!m_modules.Contains(module))
            {
                m_modules.Add(module);
                module.Init();

                // sort by GetOrder()
                m_modules.Sort((a, b) => a.GetOrder() - b.GetOrder());
            }
        }


        /// <summary>
        /// Remove a module from the manager's register
        /// </summary>
        public static void UnregisterModule(Module module)
        {
            if (m_modules != null)
            {
                m_modules.Remove(module);
            }
        }
        #endregion


        private void Start()
        {
            Init();
        }


        #region Maintenance Methods

        /// <summary>
        /// Called by commands when they start up.
        /// </summary>
        public static void Init()
        {
            m_appliedState = new State();

            ResetState();

            // make sure state is init
            if (m_modules != null)
            {
                foreach (Module module in m_modules)
                {
                    module.Init();
                }
            }
        }


        /// <summary>
        /// Called by commands when they reset.
        /// </summary>
        public static void ResetState()
        {
            m_currentState = new State();
        }


        /// <summary>
        /// Retrieve the current State
        /// </summary>
        public static State GetState()
        {
            return m_currentState;
        }


        /// <summary>
        /// Retrieve the last applied State
        /// </summary>
        public static State GetAppliedState()
        {
            return m_appliedState;
        }


        /// <summary>
        /// Check if any modules are busy.  Used by commands to block when modules
        /// cannot apply state (i.e. when an animation is running).
        /// </summary>
        public static bool Busy()
        {
            if (m_modules != null)
            {
                foreach (Module each in m_modules)
                {
                    if (!each.IsReady())
                    {
                        // someone isn't ready, so block
                        return true;
                    }
                }
            }
            return false;
        }


        /// <summary>
        /// Request that the current state be applied at the next opportunity.
        /// </summary>
        public static void RequestApply()
        {
            m_requestedApply = true;
        }


        /// <summary>
        /// Check if another command has requested a apply be done.  If so, the command 
        /// should block itself and reapply state.
        /// </summary>
        public static bool IsApplyRequested()
        {
            return m_requestedApply;
        }


        /// <summary>
        /// Applies a set of changes to all the modules.  The CommandEnginge parameter
        /// is passed to give modules access to threads, if they need it.
        /// </summary>
        public static void ApplyState(CommandEngine engine)
        {
            ApplyState(engine, m_currentState);

            // we only want immediate values in the immediate state to be applied once,
            // once they are applied
            m_currentState.ClearImmediate();

        }


        /// <summary>
        /// Changes the State object, which gets reset
        /// </summary>
        public static void ApplyState(CommandEngine engine, State state)
        {
            if (engine == null || state == null || m_appliedState == null) return;

            // Tell each module to apply its state
            if (m_modules != null)
            {
                foreach (Module module in m_modules)
                {
                    module.ApplyState(engine, state, m_appliedState);
                }
            }
            m_requestedApply = false;
        }


        /// <summary>
        /// Resets the state and reapplies the current state.
        /// </summary>
        public static void ReapplyState(CommandEngine engine)
        {
            ApplyState(engine, new State());
            ApplyState(engine, m_currentState);
        }
        #endregion


        #region Module & StatePrototype Interfaces

        /// <summary>
        /// Each module must be have a state prototype class.
        /// This class has the variables it can modify, along with default values in the constructor
        /// </summary>
        public interface StatePrototype
        {
            string GetName();
        }

        public interface Module
        {
            /// <summary>
            /// Called when a new state is used.  Use this method to restore any defaults
            /// </summary>
            void Init();

            /// <summary>
            /// Called by the state manager to see if this module is currently doing background tasks and
            /// won't accept new state changes until it's settled.
            /// </summary>
            bool IsReady();

            /// <summary>
            /// Get the numeric position in the list that modules states should be applied.  Typically this
            /// is used to define a priority of action, i.e. applying changes to the status text before another
            /// module that uses the status text
            /// </summary>
            int GetOrder();

            /// <summary>
            /// Update the module to a new state
            /// </summary>
            void ApplyState(CommandEngine engine, State state, SceneStateManager.State applied);

            /// <summary>
            /// Load state attributes in instance of the module state class
            /// </summary>
            void StateFromJSON(string json, SceneStateManager.State state);
        }
        #endregion


        #region State Class

        /// <summary>
        /// Holds state variables.  There are two instances of this class that are maintained, one
        /// for the commands to change the state and a second that has the applied state
        /// </summary>
        public class State
        {
            // a state that is maintained over time
            public StateHolder permanent;

            // a state that is destroyed after it is applied
            public StateHolder immediate;

            /// <summary>
            /// Creates a new state
            /// </summary>
            public State()
            {
                permanent = new StateHolder("permanent");
                ClearImmediate();
            }

            /// <summary>
            /// Retrieve the permanent state
            /// </summary>
            public T Permanent<T>() where T : StatePrototype, new()
            {
                return permanent.Get<T>();
            }

            /// <summary>
            /// Retrieve the immediate state
            /// </summary>
            public T Immediate<T>() where T : StatePrototype, new()
            {
                return immediate.Get<T>();
            }

            /// <summary>
            /// Save this state to JSON
            /// </summary>
            public string ToJson()
            {
                return "{\"" + permanent.name + "\":" + permanent.ToJson() + ",\"" + immediate.name + "\":" + immediate.ToJson() + "}";
            }

            /// <summary>
            /// Creates a state from JSON
            /// </summary>
            public void FromJson(string t)
            {
                foreach (Module module in m_modules)
                {
                    module.StateFromJSON(t, this);
                }
            }

            /// <summary>
            /// Clear out the immediate state
            /// </summary>
            public void ClearImmediate()
            {
                immediate = new StateHolder("immediate");
            }
        }


        /// <summary>
        /// Holds the variables of a single state.
        /// </summary>
        public class StateHolder
        {
            Dictionary<Type, StatePrototype> m_data;

            /// <summary>
            /// Create a new state with a name
            /// </summary>
            public StateHolder(string name)
            {
                this.name = name;
                m_data = new Dictionary<Type, StatePrototype>();
            }

            /// <summary>
            /// Create the JSON for the state
            /// </summary>
            public string ToJson()
            {
                List<string> strs1 = new List<string>();
                string json = "{";
                foreach (var t in m_data)
                {
                    var n = t.Value.GetName();
                    strs1.Add(n);

                    var js1 = QuavoTo.JsonHelper.ToJson(t.Value);
                    json += "\"" + n + "\":" + js1 + ",";
                }
                return json.TrimEnd(',') + "}";
            }

            /// <summary>
            /// Create a state from JSON
            /// </summary>
            public void FromJson<T>(string text) where T : StatePrototype, new()
            {
                JsonData j1 = QuavoTo.JsonHelper.FromJson(text);
                if (!j1.Keys.Contains(name))
                {
                    return;
                }
                j1 = j1[name];
                T module = new T();
                if (!j1.Keys.Contains(module.GetName()))
                {
                    return;
                }
                if (!m_data.ContainsKey(typeof(T)))
                {
                    m_data.Add(typeof(T), module);
                }
                var json = j1[module.GetName()].ToJson();
                m_data[typeof(T)] = QuavoTo.JsonHelper.FromJson<T>(json);
            }

            /// <summary>
            /// Gets (and creates if needed) a state variable from this state.
            /// </summary>
            public T Get<T>() where T : StatePrototype, new()
            {
                if (!m_data.ContainsKey(typeof(T)))
                {
                    m_data.Add(typeof(T), new T());
                }
                return (T)m_data[typeof(T)];
            }

            /// <summary>
            /// Retrieve the name for this state
            /// </summary>
            public string name
            {
                get; private set;
            }
        }
        #endregion
    }
}
