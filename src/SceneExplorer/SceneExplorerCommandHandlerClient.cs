/*
 * Serves a remote scene inspector over the command channel: on request it lists every loaded
 * GameObject, then one object's components, then one component's public fields and readable
 * properties, and it applies active flags, enabled flags and edited values sent back. Replies copy
 * host, port and uid from the request and go out through m_manager's behaviour. The two
 * instance-id maps link these steps. A hierarchy request fills the object map and a components
 * request fills the component map, so change and details commands only act after those requests,
 * and only on ids found there. Field and property values travel as strings, with six Unity types
 * wrapped in Safe containers and serialized as JSON, and edits are matched back to members by
 * their position in reflection order.
 */
using System;
using LitJson;
using System.Collections.Generic;
using UnityEngine;
using System.Reflection;

namespace SceneExplorer
{
    /// <summary>
    /// Answers inspector commands registered with m_manager, which the constructor sets and every
    /// reply is sent through.
    /// </summary>
    public class SceneExplorerCommandHandlerClient : ExampleCommandHandlerCommon, ITLGCommandHandler
    {
        /// <summary>
        /// Maps instance ids to the GameObjects found by the last hierarchy request. It is rebuilt
        /// from scratch on each such request, and every other handler looks objects up here, so ids
        /// unknown to it are ignored.
        /// </summary>
        private Dictionary<int, GameObject> m_gameObjectInstanceMap = new Dictionary<int, GameObject>();
        /// <summary>
        /// Components of the GameObject named in the last components request, keyed by instance id.
        /// It is emptied at the start of every components request, even one whose object is not
        /// found, so details and component-change commands only reach components listed in the
        /// latest components reply.
        /// </summary>
        private Dictionary<int, UnityEngine.Object> m_componentMap = new Dictionary<int, UnityEngine.Object>();

        /// <summary>
        /// Registers all six handlers at once, so the instance starts answering as soon as it is
        /// built; UnRegisterCommands detaches it again.
        /// </summary>
        public SceneExplorerCommandHandlerClient(SceneExplorerNetworkManager manager)
        {
            m_manager = manager;
            RegisterCommands();
        }

        /// <summary>
        /// Removes the same six name and handler pairs that RegisterCommands adds; both lists must
        /// be kept in step when a command is added or renamed.
        /// </summary>
        public void UnRegisterCommands()
        {
            UnregisterCommand(m_manager, "CommandRequestSceneHierarchy", HandleCommandRequestSceneHierarchy);
            UnregisterCommand(m_manager, "CommandSendSceneChange", HandleCommandSendSceneChange);
            UnregisterCommand(m_manager, "CommandRequestComponents", HandleCommandRequestComponents);
            UnregisterCommand(m_manager, "CommandSendComponentChange", HandleCommandSendComponentChange);
            UnregisterCommand(m_manager, "CommandRequestComponentDetails", HandleCommandRequestComponentDetails);
            UnregisterCommand(m_manager, "CommandSendComponentDetails", HandleCommandSendComponentDetails);
        }

        public void RegisterCommands()
        {
            RegisterCommand(m_manager, "CommandRequestSceneHierarchy", HandleCommandRequestSceneHierarchy);
            RegisterCommand(m_manager, "CommandSendSceneChange", HandleCommandSendSceneChange);
            RegisterCommand(m_manager, "CommandRequestComponents", HandleCommandRequestComponents);
            RegisterCommand(m_manager, "CommandSendComponentChange", HandleCommandSendComponentChange);
            RegisterCommand(m_manager, "CommandRequestComponentDetails", HandleCommandRequestComponentDetails);
            RegisterCommand(m_manager, "CommandSendComponentDetails", HandleCommandSendComponentDetails);
        }

        /// <summary>
        /// Replies with a CommandSendSceneHierarchy listing every loaded GameObject with its id,
        /// name, active flag and parent id, and rebuilds m_gameObjectInstanceMap as a side effect,
        /// which later handlers depend on.
        /// </summary>
        public void HandleCommandRequestSceneHierarchy(Command receivedCommand)
        {
            CommandRequestSceneHierarchy cmd = new CommandRequestSceneHierarchy(receivedCommand.innerJSON);
            Command toSendCommand = new Command();
            // The reply carries the same host, port and uid as the request it answers.
            toSendCommand.host = receivedCommand.host;
            toSendCommand.port = receivedCommand.port;
            toSendCommand.uid = receivedCommand.uid;
            toSendCommand.command = "CommandSendSceneHierarchy";
            CommandSendSceneHierarchy commandSendSceneHierarchy = new CommandSendSceneHierarchy();
            // Clearing first drops ids from an earlier snapshot, so objects that are no longer
            // loaded can no longer be looked up.
            m_gameObjectInstanceMap.Clear();
            List<GameObject> allObjects = new List<GameObject>();
            // Resources.FindObjectsOfTypeAll returns every loaded GameObject, inactive ones and
            // those not placed in an open scene included, so the list is wider than the scene's
            // visible hierarchy.
            foreach (GameObject go in Resources.FindObjectsOfTypeAll(typeof(GameObject)))
            {
                // Skips an object already collected, so each appears once in the reply.
                if (allObjects.Contains(go))
                {
                    continue;
                }

                allObjects.Add(go);
                m_gameObjectInstanceMap[go.GetInstanceID()] = go;
            }

            List < CommandSendSceneHierarchy.GameObjectItem > items = new List<CommandSendSceneHierarchy.GameObjectItem>();
            foreach (GameObject go in allObjects)
            {
                CommandSendSceneHierarchy.GameObjectItem item = new CommandSendSceneHierarchy.GameObjectItem();
                // keep instance id
                if (null != go.transform.parent && null != go.transform.parent.gameObject)
                {
                    item.ParentInstanceId = go.transform.parent.gameObject.GetInstanceID();
                }

                item.InstanceId = go.GetInstanceID();
                item.Name = go.name;
                item.Active = go.active;
                items.Add(item);
            }

            // All items are serialized into innerJSON and sent in one reply, however many objects
            // there are.
            commandSendSceneHierarchy.GameObjects = items.ToArray();
            toSendCommand.innerJSON = commandSendSceneHierarchy.ConvertToJSON ();
            m_manager.GetBehavior().SendCommand(m_manager, toSendCommand);
        }

        /// <summary>
        /// Sets the active state of the object with the given id and, through SetActiveRecursively,
        /// of all its children. Ids not in m_gameObjectInstanceMap are ignored with no log.
        /// </summary>
        public void HandleCommandSendSceneChange(Command receivedCommand)
        {
            CommandSendSceneChange cmd = new CommandSendSceneChange(receivedCommand.innerJSON);

            // modify game object
            if (m_gameObjectInstanceMap.ContainsKey(cmd.InstanceId))
            {
                GameObject go = m_gameObjectInstanceMap[cmd.InstanceId];
                // Unity's overloaded null comparison also treats a destroyed object as null, so an
                // object destroyed after the hierarchy snapshot is skipped here.
                if ((null != go))
                {
                    go.SetActiveRecursively(cmd.Active);
                }
            }
        }

        /// <summary>
        /// Replies with the components of one GameObject, with their type names, ids and enabled
        /// flags, and fills m_componentMap for later details and change commands. If the id is
        /// unknown or the object is destroyed, no reply is sent at all.
        /// </summary>
        public void HandleCommandRequestComponents(Command receivedCommand)
        {
            CommandRequestComponents cmd = new CommandRequestComponents(receivedCommand.innerJSON);
            Command toSendCommand = new Command();
            toSendCommand.host = receivedCommand.host;
            toSendCommand.port = receivedCommand.port;
            toSendCommand.uid = receivedCommand.uid;
            toSendCommand.command = "CommandSendComponents";
            // Cleared before the id check, so a request for an unknown object still empties the
            // map.
            m_componentMap.Clear();
            CommandSendComponents commandSendComponents = new CommandSendComponents();
            if (m_gameObjectInstanceMap.ContainsKey(cmd.InstanceId))
            {
                GameObject go = m_gameObjectInstanceMap[cmd.InstanceId];
                if ((null != go))
                {
                    commandSendComponents.InstanceId = cmd.InstanceId;
                    commandSendComponents.Name = go.name;
                    List<UnityEngine.Object> allComponents = new List<UnityEngine.Object>();
                    foreach (UnityEngine.Object c in go.GetComponents(typeof(UnityEngine.Object)))
                    {
                        // Each component is recorded by its instance id before the duplicate
                        // check; a repeated entry just rewrites the same key.
                        m_componentMap[c.GetInstanceID()] = c;

                        if (allComponents.Contains(c))
                        {
                            continue;
                        }

                        allComponents.Add(c);
                    }

                    List<CommandSendComponents.ComponentItem> items = new List<CommandSendComponents.ComponentItem>();
                    foreach (UnityEngine.Object component in allComponents)
                    {
                        CommandSendComponents.ComponentItem item = new CommandSendComponents.ComponentItem();
                        // The three flags are independent tests, but Active comes from the first
                        // matching kind in the order Collider, MonoBehaviour, Renderer. Any other
                        // component, such as a Transform, reports false because no enabled flag is
                        // read for it.
                        item.IsCollider = (component) is Collider;
                        item.IsMonoBehaviour = (component) is MonoBehaviour;
                        item.IsRenderer = (component) is Renderer;
                        if ((component) is Collider)
                        {
                            item.Active = (component as Collider).enabled;
                        }
                        else if ((component) is MonoBehaviour)
                        {
                            item.Active = (component as MonoBehaviour).enabled;
                        }
                        else if ((component) is Renderer)
                        {
                            item.Active = (component as Renderer).enabled;
                        }
                        else
                        {
                            item.Active = false;
                        }

                        // Only the short type name is sent, without namespace, so two types with
                        // the same name look alike in the reply.
                        item.Name = component.GetType().Name;
                        item.ComponentId = component.GetInstanceID();
                        items.Add(item);
                    }

                    commandSendComponents.Components = items.ToArray();
                    toSendCommand.innerJSON = commandSendComponents.ConvertToJSON();
                    m_manager.GetBehavior().SendCommand(m_manager, toSendCommand);
              }
            }            
        }

        /// <summary>
        /// Enables or disables one component of one object. Only Collider, MonoBehaviour and
        /// Renderer are changed; other kinds and missing or destroyed ones are logged as errors. An
        /// object id missing from the map is ignored silently, while a destroyed object is logged.
        /// </summary>
        public void HandleCommandSendComponentChange(Command receivedCommand)
        {
            CommandSendComponentChange cmd = new CommandSendComponentChange(receivedCommand.innerJSON);

            // modify game object
            if (m_gameObjectInstanceMap.ContainsKey(cmd.InstanceId))
            {
                GameObject go = m_gameObjectInstanceMap[cmd.InstanceId];
                if ((null != go))
                {
                    if (m_componentMap.ContainsKey(cmd.ComponentId))
                    {
                        UnityEngine.Object c = m_componentMap[cmd.ComponentId];
                        if ((null != c))
                        {
                            // The first matching kind wins, in the same order used when the Active
                            // flags were reported.
                            if ((c) is Collider)
                            {
                                (c as Collider).enabled = cmd.Active;
                                Debug.Log(string.Format("Collider on {0} type={1} Active={2}", go.name, c.GetType(), cmd.Active));
                            }
                            else if ((c) is MonoBehaviour)
                            {
                                (c as MonoBehaviour).enabled = cmd.Active;
                                Debug.Log(string.Format("MonoBehaviour on {0} type={1} Active={2}", go.name, c.GetType(), cmd.Active));
                            }
                            else if ((c) is Renderer)
                            {
                                (c as Renderer).enabled = cmd.Active;
                                Debug.Log(string.Format("Renderer on {0} type={1} Active={2}", go.name, c.GetType(), cmd.Active));
                            }
                            else
                            {
                                Debug.LogError(string.Format("Unsupported component {0} type={1} Active={2}", go.name, c.GetType(), cmd.Active));
                            }
                        }
                        else
                        {
                            // Reached when the stored component has been destroyed since the
                            // components request.
                            Debug.LogError(string.Format("Missing component={0}", go.name));
                        }
                    }
                    else
                    {
                        // Reached when the component id was not in the last components reply, for
                        // example after another object's components were requested.
                        Debug.LogError(string.Format("Could not find Component: {0}", cmd.ComponentId));
                    }
                }
                else
                {
                    // Reached when the object was destroyed after the hierarchy snapshot.
                    Debug.LogError(string.Format("Could not find GameObject: {0}", cmd.InstanceId));
                }
            }
        }

        /// <summary>
        /// Wraps a value for JSON: the six listed types become their Safe container filled by
        /// ToSafeObject, any other value becomes its ToString text, and null becomes an empty
        /// string. The type test is exact equality, so a subclass does not match; a RectTransform
        /// passed with its runtime type falls through to ToString.
        /// </summary>
        public object GetSafeValue(Type t, object obj)
        {
            if (t == typeof(GameObject))
            {
                SafeGameObject container = new SafeGameObject();
                container.ToSafeObject((GameObject)obj);
                return container;
            }
            else if (t == typeof(Material))
            {
                SafeMaterial container = new SafeMaterial();
                container.ToSafeObject((Material)obj);
                return container;
            }
            else if (t == typeof(Quaternion))
            {
                SafeQuaternion container = new SafeQuaternion();
                container.ToSafeObject((Quaternion)obj);
                return container;
            }
            else if (t == typeof(Transform))
            {
                SafeTransform container = new SafeTransform();
                container.ToSafeObject((Transform)obj);
                return container;
            }
            else if (t == typeof(Vector2))
            {
                SafeVector2 container = new SafeVector2();
                container.ToSafeObject((Vector2)obj);
                return container;
            }
            else if (t == typeof(Vector3))
            {
                SafeVector3 container = new SafeVector3();
                container.ToSafeObject((Vector3)obj);
                return container;
            }
            // Reached only for types outside the six; a null value of those types yields an empty
            // string, not null.
            if (obj == null)
            {
                return string.Empty;
            }
            return obj.ToString();
        }

        /// <summary>
        /// Returns the Safe container type for the same six types GetSafeValue wraps, and null for
        /// every other type.
        /// </summary>
        public Type GetSafeType(Type t)
        {
            // map types
            if (t == typeof(GameObject))
            {
                return typeof(SafeGameObject);
            }
            else if (t == typeof(Material))
            {
                return typeof(SafeMaterial);
            }
            else if (t == typeof(Quaternion))
            {
                return typeof(SafeQuaternion);
            }
            else if (t == typeof(Transform))
            {
                return typeof(SafeTransform);
            }
            else if (t == typeof(Vector2))
            {
                return typeof(SafeVector2);
            }
            else if (t == typeof(Vector3))
            {
                return typeof(SafeVector3);
            }
            return null;
        }

        /// <summary>
        /// Turns a deserialized Safe container back into a value of type t, given the member's
        /// current value in val. A null current value returns null at once, and callers skip null
        /// results, so a null member is left unchanged. For a GameObject the current value is
        /// returned as is and the container is not used; for any type outside the six, val is
        /// returned unchanged.
        /// </summary>
        public object SetSafeValue(Type t, object safeContainer, object val)
        {
            if (val == null)
            {
                return null;
            }
            // map types
            if (t == typeof(GameObject))
            {
                return val;
            }
            else if (t == typeof(Material))
            {
                // Material and Transform pass the current instance to ToObject along with the
                // container, while Quaternion and the vectors build their value from the container
                // alone. The as cast gives null if val is not a Material.
                SafeMaterial container = (SafeMaterial)safeContainer;
                UnityEngine.Material mat = val as UnityEngine.Material;
                return container.ToObject(mat);
            }
            else if (t == typeof(Quaternion))
            {
                SafeQuaternion container = (SafeQuaternion)safeContainer;
                return container.ToObject();
            }
            else if (t == typeof(Transform))
            {
                SafeTransform container = (SafeTransform)safeContainer;
                UnityEngine.Transform trans = (UnityEngine.Transform)(val);
                return container.ToObject(trans);
            }
            else if (t == typeof(Vector2))
            {
                return ((SafeVector2)safeContainer).ToObject();
            }
            else if (t == typeof(Vector3))
            {
                return ((SafeVector3)safeContainer).ToObject();
            }
            return val;
        }

        /// <summary>
        /// Fills item.FieldValue for a non-array field: the six Safe types become their container
        /// serialized to JSON by JsonMapper, any other value its ToString text, and null an empty
        /// string. Unlike GetSafeValue, the result is already a JSON string, and the type test uses
        /// the declared field type, not the runtime type.
        /// </summary>
        public void GetFieldValue(CommandSendComponentDetails.FieldItem item, FieldInfo fi, object obj)
        {
            if (fi.FieldType == typeof(GameObject))
            {
                SafeGameObject safe = new SafeGameObject();
                safe.ToSafeObject((GameObject)fi.GetValue(obj));
                item.FieldValue = JsonMapper.ToJson(safe);
            }
            else if (fi.FieldType == typeof(Material))
            {
                SafeMaterial safe = new SafeMaterial();
                safe.ToSafeObject((Material)fi.GetValue(obj));
                item.FieldValue = JsonMapper.ToJson(safe);
            }
            else if (fi.FieldType == typeof(Quaternion))
            {
                SafeQuaternion safe = new SafeQuaternion();
                safe.ToSafeObject((Quaternion)fi.GetValue(obj));
                item.FieldValue = JsonMapper.ToJson(safe);
            }
            else if (fi.FieldType == typeof(Transform))
            {
                SafeTransform safe = new SafeTransform();
                safe.ToSafeObject((Transform)fi.GetValue(obj));
                item.FieldValue = JsonMapper.ToJson(safe);
            }
            else if (fi.FieldType == typeof(Vector2))
            {
                SafeVector2 safe = new SafeVector2();
                safe.ToSafeObject((Vector2)fi.GetValue(obj));
                item.FieldValue = JsonMapper.ToJson(safe);
            }
            else if (fi.FieldType == typeof(Vector3))
            {
                SafeVector3 safe = new SafeVector3();
                safe.ToSafeObject((Vector3)fi.GetValue(obj));
                item.FieldValue = JsonMapper.ToJson(safe);
            }
            else
            {
                // Value types come back boxed and their text form is sent; an int field holding 5
                // is sent as the string 5.
                System.Object val = fi.GetValue(obj);
                if (val == null)
                {
                    item.FieldValue = string.Empty;
                }
                else
                {
                    item.FieldValue = val.ToString();
                }
            }
        }

        /// <summary>
        /// Does the same as GetFieldValue for a readable non-array property, calling its getter
        /// with no index arguments and writing into item.PropertyValue.
        /// </summary>
        public void GetPropertyValue(CommandSendComponentDetails.PropertyItem item, PropertyInfo pi, object obj)
        {
            if (pi.PropertyType == typeof(GameObject))
            {
                SafeGameObject safe = new SafeGameObject();
                safe.ToSafeObject((GameObject)pi.GetValue(obj, null));
                item.PropertyValue = JsonMapper.ToJson(safe);
            }
            else if (pi.PropertyType == typeof(Material))
            {
                SafeMaterial safe = new SafeMaterial();
                safe.ToSafeObject((Material)pi.GetValue(obj, null));
                item.PropertyValue = JsonMapper.ToJson(safe);
            }
            else if (pi.PropertyType == typeof(Quaternion))
            {
                SafeQuaternion safe = new SafeQuaternion();
                safe.ToSafeObject((Quaternion)pi.GetValue(obj, null));
                item.PropertyValue = JsonMapper.ToJson(safe);
            }
            else if (pi.PropertyType == typeof(Transform))
            {
                SafeTransform safe = new SafeTransform();
                safe.ToSafeObject((Transform)pi.GetValue(obj, null));
                item.PropertyValue = JsonMapper.ToJson(safe);
            }
            else if (pi.PropertyType == typeof(Vector2))
            {
                SafeVector2 safe = new SafeVector2();
                safe.ToSafeObject((Vector2)pi.GetValue(obj, null));
                item.PropertyValue = JsonMapper.ToJson(safe);
            }
            else if (pi.PropertyType == typeof(Vector3))
            {
                SafeVector3 safe = new SafeVector3();
                safe.ToSafeObject((Vector3)pi.GetValue(obj, null));
                item.PropertyValue = JsonMapper.ToJson(safe);
            }
            else
            {
                System.Object val = pi.GetValue(obj, null);
                if (val == null)
                {
                    item.PropertyValue = string.Empty;
                }
                else
                {
                    item.PropertyValue = val.ToString();
                }
            }
        }

        /// <summary>
        /// Replies with every public field and every readable property of one component, each as a
        /// name, a type name and a string value. Nothing is sent unless both ids are in the maps
        /// and neither object is destroyed.
        /// </summary>
        public void HandleCommandRequestComponentDetails(Command receivedCommand)
        {
            CommandRequestComponentDetails cmd = new CommandRequestComponentDetails(receivedCommand.innerJSON);

            // find game object
            if (m_gameObjectInstanceMap.ContainsKey(cmd.InstanceId))
            {
                GameObject go = m_gameObjectInstanceMap[cmd.InstanceId];
                if ((null != go))
                {
                    if (m_componentMap.ContainsKey(cmd.ComponentId))
                    {
                        UnityEngine.Object obj = m_componentMap[cmd.ComponentId];
                        if ((null != obj))
                        {
                            Command toSendCommand = new Command();
                            toSendCommand.host = receivedCommand.host;
                            toSendCommand.port = receivedCommand.port;
                            toSendCommand.uid = receivedCommand.uid;
                            toSendCommand.command = "CommandSendComponentDetails";
                            CommandSendComponentDetails commandSendComponentDetails = new CommandSendComponentDetails();

                            commandSendComponentDetails.InstanceId = cmd.InstanceId;
                            commandSendComponentDetails.Name = go.name;
                            commandSendComponentDetails.ComponentId = cmd.ComponentId;
                            commandSendComponentDetails.ComponentType = obj.GetType().Name;
                            List<CommandSendComponentDetails.FieldItem> fieldItems = new List<CommandSendComponentDetails.FieldItem>();
                            // GetFields with no arguments returns public instance and static
                            // fields. They must come out in the same order when
                            // HandleCommandSendComponentDetails walks them later, since edits are
                            // paired with fields by position.
                            foreach (var fi in obj.GetType().GetFields())
                            {
                                if (fi.IsPublic)
                                {
                                    CommandSendComponentDetails.FieldItem item = new CommandSendComponentDetails.FieldItem();
                                    item.FieldType = fi.FieldType.Name;
                                    item.FieldName = fi.Name;
                                    // An array field becomes a SafeArray of nested FieldItems, one
                                    // per non-null element, named by its index. Null elements are
                                    // skipped, so names and positions can differ: for [a, null, c]
                                    // the list holds items named 0 and 2 at positions 0 and 1.
                                    if (fi.FieldType.IsArray)
                                    {
                                        SafeArray safeArray = new SafeArray();
                                        Array val = (Array)fi.GetValue(obj);
                                        List<object> safeItems = new List<object>();
                                        // A null array still yields an empty SafeArray, so array
                                        // fields always carry array JSON rather than an empty
                                        // string.
                                        if (null != val)
                                        {
                                            for (int index = 0; index < val.Length; ++index)
                                            {
                                                System.Object arrayObj = val.GetValue(index);
                                                if ((null != arrayObj))
                                                {
                                                    CommandSendComponentDetails.FieldItem arrayItem = new CommandSendComponentDetails.FieldItem();
                                                    arrayItem.FieldName = index.ToString();
                                                    arrayItem.FieldType = arrayObj.GetType().Name;
                                                    // The element's runtime type picks the wrapper, so
                                                    // an element whose type is not one of the six is
                                                    // sent as its ToString text serialized as a JSON
                                                    // string.
                                                    object val2 = GetSafeValue(arrayObj.GetType(), arrayObj);
                                                    string json = JsonMapper.ToJson(val2);
                                                    arrayItem.FieldValue = json;
                                                    safeItems.Add(arrayItem);
                                                }
                                            }
                                        }

                                        safeArray.ToSafeObject(safeItems.ToArray());
                                        // The whole SafeArray is serialized and stored in
                                        // FieldValue, so the array is JSON nested inside the
                                        // item's own JSON.
                                        item.FieldValue = JsonMapper.ToJson(safeArray);
                                    }
                                    else
                                    {
                                        GetFieldValue(item, fi, obj);
                                    }
                                    fieldItems.Add(item);
                                }
                            }

                            commandSendComponentDetails.Fields = fieldItems.ToArray();

                            // map properties
                            List<CommandSendComponentDetails.PropertyItem> propertyItems = new List<CommandSendComponentDetails.PropertyItem>();
                            foreach (var pi in obj.GetType().GetProperties())
                            {
                                // Properties without a getter are left out, and the write-back
                                // walk skips them the same way so positions stay aligned.
                                if (pi.CanRead)
                                {
                                    CommandSendComponentDetails.PropertyItem item = new CommandSendComponentDetails.PropertyItem();
                                    item.PropertyType = pi.PropertyType.Name;
                                    item.PropertyName = pi.Name;
                                    if (pi.PropertyType.IsArray)
                                    {
                                        // Unlike field items, property items carry an IsArray
                                        // flag, set on both branches.
                                        item.IsArray = true;
                                        SafeArray safeArray = new SafeArray();
                                        Array val = (Array)pi.GetValue(obj, null);
                                        List<object> safeItems = new List<object>();
                                        if (null != val)
                                        {
                                            for (int i = 0; i < val.Length; ++i)
                                            {
                                                System.Object arrayObj = val.GetValue(i);
                                                if ((null != arrayObj))
                                                {
                                                    CommandSendComponentDetails.PropertyItem arrayItem = new CommandSendComponentDetails.PropertyItem();
                                                    arrayItem.PropertyName = i.ToString();
                                                    arrayItem.PropertyType = arrayObj.GetType().Name;
                                                    object val2 = GetSafeValue(arrayObj.GetType(), arrayObj);
                                                    string json = JsonMapper.ToJson(val2);
                                                    arrayItem.PropertyValue = json;
                                                    safeItems.Add(arrayItem);
                                                }
                                            }
                                        }

                                        safeArray.ToSafeObject(safeItems.ToArray());
                                        item.PropertyValue = JsonMapper.ToJson(safeArray);
                                    }
                                    else
                                    {
                                        item.IsArray = false;
                                        GetPropertyValue(item, pi, obj);
                                    }
                                    propertyItems.Add(item);
                                }
                            }

                            commandSendComponentDetails.Properties = propertyItems.ToArray();

                            toSendCommand.innerJSON = commandSendComponentDetails.ConvertToJSON();
                            // The reply is sent only from inside the innermost check, so any
                            // failed lookup produces no reply.
                            m_manager.GetBehavior().SendCommand(m_manager, toSendCommand);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Parses jsonData into the Safe container for the six known types. It returns null for any
        /// other type and for JSON that fails to parse, since JsonToObject logs and returns null
        /// then.
        /// </summary>
        private object GetSafeContainer(Type type, string jsonData)
        {
            System.Object safeContainer = null;
            if (type == typeof(GameObject))
            {
                safeContainer = JsonToObject<SafeGameObject>(jsonData);
            }
            else if (type == typeof(Material))
            {
                safeContainer = JsonToObject<SafeMaterial>(jsonData);
            }
            else if (type == typeof(Quaternion))
            {
                safeContainer = JsonToObject<SafeQuaternion>(jsonData);
            }
            else if (type == typeof(Transform))
            {
                safeContainer = JsonToObject<SafeTransform>(jsonData);
            }
            else if (type == typeof(Vector2))
            {
                safeContainer = JsonToObject<SafeVector2>(jsonData);
            }
            else if (type == typeof(Vector3))
            {
                safeContainer = JsonToObject<SafeVector3>(jsonData);
            }
            return safeContainer;
        }

        /// <summary>
        /// Returns the entry at index in the container's safeItems as a string. It returns null
        /// when the container, its list or the entry is missing, when the index is out of range, or
        /// when the entry is not a string; callers treat null and empty alike as nothing to apply.
        /// </summary>
        private static string GetSafeItem(SafeArray container, int index)
        {
            if (null == container || null == container.safeItems)
            {
                return null;
            }
            System.Collections.IList items = container.safeItems as System.Collections.IList;
            if (null == items || index < 0 || index >= items.Count)
            {
                return null;
            }
            return items[index] as string;
        }

        /// <summary>
        /// Wraps JsonMapper.ToObject so a parse failure is logged with the target type, the input
        /// and the exception, and returns default(T), which is null for class types, instead of
        /// throwing out of a handler.
        /// </summary>
        private T JsonToObject<T>(string json)
        {
            try
            {
                return JsonMapper.ToObject<T>(json);
            }
            catch (Exception ex)
            {
                Debug.LogError(string.Format("JsonMapper.ToObject<{0}> json={1} exception={2}", typeof(T), json, ex));
                return default(T);
            }
        }

        /// <summary>
        /// Applies edited values sent back for one component. It walks public fields and readable
        /// properties in the same reflection order used by HandleCommandRequestComponentDetails and
        /// pairs each with the item at the same position in cmd.Fields or cmd.Properties. Only
        /// items marked HasChanged with a non-empty value are written, and only members whose type
        /// is one of the six Safe types can be rebuilt.
        /// </summary>
        public void HandleCommandSendComponentDetails(Command receivedCommand)
        {
            CommandSendComponentDetails cmd = new CommandSendComponentDetails(receivedCommand.innerJSON);

            // find game object
            if (m_gameObjectInstanceMap.ContainsKey(cmd.InstanceId))
            {
                GameObject go = m_gameObjectInstanceMap[cmd.InstanceId];
                if ((null != go))
                {
                    if (m_componentMap.ContainsKey(cmd.ComponentId))
                    {
                        UnityEngine.Object obj = m_componentMap[cmd.ComponentId];
                        if ((null != obj))
                        {                            
                            {
                                // fieldIndex counts the public fields seen so far, giving the
                                // position of the matching item in cmd.Fields.
                                int fieldIndex = 0;

                                foreach (var fi in obj.GetType().GetFields())
                                {
                                    if (fi.IsPublic)
                                    {
                                        // If fewer items came back than there are fields, the
                                        // remaining fields are passed over unchanged.
                                        if (null != cmd.Fields && fieldIndex < cmd.Fields.Length)
                                        {
                                            CommandSendComponentDetails.FieldItem item = cmd.Fields[fieldIndex];
                                            // A type or name mismatch means the received list no
                                            // longer lines up with the component's members, so the
                                            // whole handler returns. Fields already written stay
                                            // written and no property is touched.
                                            if (item.FieldType != fi.FieldType.Name)
                                            {
                                                Debug.LogError(string.Format("FieldType mismatch: {0} != {1}", item.FieldType, fi.FieldType.Name));
                                                return;
                                            }

                                            if (item.FieldName != fi.Name)
                                            {
                                                Debug.LogError(string.Format("FieldName mismatch: {0} != {1}", item.FieldName, fi.Name));
                                                return;
                                            }

                                            // deserialize array
                                            if (fi.FieldType.IsArray)
                                            {
                                                // A failed parse leaves container null; GetSafeItem
                                                // then returns null for every element, so nothing in
                                                // the array changes.
                                                SafeArray container = JsonToObject<SafeArray>(item.FieldValue);

                                                Array val = (Array)fi.GetValue(obj);
                                                if (null != val)
                                                {
                                                    // safeIndex advances only on non-null elements,
                                                    // mirroring how the details reply skipped nulls. For
                                                    // [a, null, c], element 0 reads safe item 0 and
                                                    // element 2 reads safe item 1, whose name must be 2.
                                                    for (int index = 0, safeIndex = 0; index < val.Length; ++index)
                                                    {
                                                        System.Object arrayObj = val.GetValue(index);
                                                        if ((null != arrayObj))
                                                        {
                                                            string safeItemJsonData = GetSafeItem(container, safeIndex++);
                                                            if (!string.IsNullOrEmpty(safeItemJsonData))
                                                            {
                                                                CommandSendComponentDetails.FieldItem item2 = JsonToObject<CommandSendComponentDetails.FieldItem>(safeItemJsonData);

                                                                // Checking the stored index name catches an array
                                                                // whose pattern of nulls changed since it was sent;
                                                                // that element is skipped rather than given another
                                                                // element's value.
                                                                if (item2.FieldName != index.ToString())
                                                                {
                                                                    Debug.LogError(string.Format("FieldName mistmatch {0} != {1}", item2.FieldName, index.ToString()));
                                                                    continue;
                                                                }

                                                                if (item2.FieldType != arrayObj.GetType().Name)
                                                                {
                                                                    Debug.LogError(string.Format("FieldType mistmatch {0} != {1}", item2.FieldType, arrayObj.GetType().Name));
                                                                    continue;
                                                                }

                                                                if (!item2.HasChanged)
                                                                {
                                                                    continue;
                                                                }

                                                                if (string.IsNullOrEmpty(item2.FieldValue))
                                                                {
                                                                    continue;
                                                                }

                                                                // The container type comes from the array's declared
                                                                // element type, not the element's runtime type, so
                                                                // an array of a base type such as object yields no
                                                                // container and is left alone.
                                                                System.Object safeContainer = GetSafeContainer(fi.FieldType.GetElementType(), item2.FieldValue);
                                                                if (safeContainer != null)
                                                                {
                                                                    // val is the array the field refers to, so writing
                                                                    // into it changes the component's data without
                                                                    // calling fi.SetValue.
                                                                    val.SetValue(SetSafeValue(fi.FieldType.GetElementType(), safeContainer, arrayObj), index);
                                                                }

                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                CommandSendComponentDetails.FieldItem item2 = item;
                                                if (item2.FieldName != fi.Name)
                                                {
                                                    Debug.LogError(string.Format("FieldName mistmatch {0} != {1}", item2.FieldName, fi.Name));
                                                    continue;
                                                }

                                                if (item2.FieldType != fi.FieldType.Name)
                                                {
                                                    Debug.LogError(string.Format("FieldType mistmatch {0} != {1}", item2.FieldType, fi.FieldType.Name));
                                                    continue;
                                                }

                                                // An empty value or an unchanged item is skipped,
                                                // but fieldIndex still advances so the next field
                                                // pairs with the next item.
                                                if (string.IsNullOrEmpty(item2.FieldValue))
                                                {
                                                    fieldIndex++;
                                                    continue;
                                                }

                                                if (!item2.HasChanged)
                                                {
                                                    fieldIndex++;
                                                    continue;
                                                }

                                                // The current field value is passed so Material and
                                                // Transform containers can apply into the existing
                                                // instance; a null current value gives a null result
                                                // and the field is not set.
                                                System.Object safeContainer = GetSafeContainer(fi.FieldType, item2.FieldValue);
                                                if (safeContainer != null)
                                                {
                                                    System.Object restored = SetSafeValue(fi.FieldType, safeContainer, fi.GetValue(obj));
                                                    if (restored != null)
                                                    {
                                                        fi.SetValue(obj, restored);
                                                    }
                                                }
                                            }
                                            // Counts this field after either branch, keeping
                                            // fieldIndex in step with the field walk.
                                            fieldIndex++;
                                        }
                                    }
                                }
                            }

                            {
                                // propertyIndex plays the same role for readable properties and
                                // cmd.Properties.
                                int propertyIndex = 0;
                                foreach (var pi in obj.GetType().GetProperties())
                                {
                                    if (pi.CanRead)
                                    {
                                        // Unlike the field loop, running out of items ends the
                                        // property walk at once.
                                        if (null == cmd.Properties || propertyIndex >= cmd.Properties.Length)
                                        {
                                            break;
                                        }

                                        CommandSendComponentDetails.PropertyItem item = cmd.Properties[propertyIndex];
                                        // As with fields, a mismatch aborts the rest of the
                                        // handler.
                                        if (item.PropertyType != pi.PropertyType.Name)
                                        {
                                            Debug.LogError(string.Format("PropertyType mismatch: {0} != {1}", item.PropertyType, pi.PropertyType.Name));
                                            return;
                                        }

                                        if (item.PropertyName != pi.Name)
                                        {
                                            Debug.LogError(string.Format("PropertyName mismatch: {0} != {1}", item.PropertyName, pi.Name));
                                            return;
                                        }

                                        // deserialize array
                                        if (pi.PropertyType.IsArray)
                                        {
                                            item.IsArray = true;
                                            SafeArray container = JsonToObject<SafeArray>(item.PropertyValue);

                                            // val is whatever array the getter returned. Elements
                                            // are written into that instance, pairing safe items
                                            // to non-null elements as for array fields, and no
                                            // setter is called afterward.
                                            Array val = (Array)pi.GetValue(obj, null);
                                            if (null != val)
                                            {
                                                for (int index = 0, safeIndex = 0; index < val.Length; ++index)
                                                {
                                                    System.Object arrayObj = val.GetValue(index);
                                                    if ((null != arrayObj))
                                                    {
                                                        string safeItemJsonData = GetSafeItem(container, safeIndex++);
                                                        if (!string.IsNullOrEmpty(safeItemJsonData))
                                                        {
                                                            CommandSendComponentDetails.PropertyItem item2 = JsonToObject<CommandSendComponentDetails.PropertyItem>(safeItemJsonData);

                                                            if (item2.PropertyName != index.ToString())
                                                            {
                                                                Debug.LogError(string.Format("PropertyName mistmatch {0} != {1}", item2.PropertyName, index.ToString()));
                                                                continue;
                                                            }

                                                            if (item2.PropertyType != arrayObj.GetType().Name)
                                                            {
                                                                Debug.LogError(string.Format("PropertyType mistmatch {0} != {1}", item2.PropertyType, arrayObj.GetType().Name));
                                                                continue;
                                                            }

                                                            if (!item2.HasChanged)
                                                            {
                                                                continue;
                                                            }

                                                            if (string.IsNullOrEmpty(item2.PropertyValue))
                                                            {
                                                                continue;
                                                            }

                                                            System.Object safeContainer = GetSafeContainer(pi.PropertyType.GetElementType(), item2.PropertyValue);
                                                            if (safeContainer != null)
                                                            {
                                                                val.SetValue(SetSafeValue(pi.PropertyType.GetElementType(), safeContainer, arrayObj), index);
                                                            }

                                                        }
                                                    }
                                                }
                                            }
                                        }
                                        else
                                        {
                                            item.IsArray = false;
                                            if (item.PropertyName != pi.Name)
                                            {
                                                Debug.LogError(string.Format("PropertyName mistmatch {0} != {1}", item.PropertyName, pi.Name));
                                                continue;
                                            }

                                            if (item.PropertyType != pi.PropertyType.Name)
                                            {
                                                Debug.LogError(string.Format("PropertyType mistmatch {0} != {1}", item.PropertyType, pi.PropertyType.Name));
                                                continue;
                                            }

                                            // Empty or unchanged items are skipped while
                                            // propertyIndex still advances.
                                            if (string.IsNullOrEmpty(item.PropertyValue))
                                            {
                                                propertyIndex++;
                                                continue;
                                            }

                                            if (!item.HasChanged)
                                            {
                                                propertyIndex++;
                                                continue;
                                            }

                                            // Uses the declared property type, so a Vector3
                                            // property is read, replaced by the container's value
                                            // and set back through its setter.
                                            System.Object safeContainer = GetSafeContainer(pi.PropertyType, item.PropertyValue);
                                            if (safeContainer != null)
                                            {
                                                System.Object restored = SetSafeValue(pi.PropertyType, safeContainer, pi.GetValue(obj, null));
                                                // Read-only properties are matched and counted but
                                                // never written.
                                                if (restored != null && pi.CanWrite)
                                                {
                                                    pi.SetValue(obj, restored, null);
                                                }
                                            }
                                        }
                                        propertyIndex++;
                                    }
                                }
                            }
                                
                        }
                    }
                }
            }
        }

        #region ITLGCommandHandler implementation

        /// <summary>
        /// Inside the class, this.ReceiveCommand cannot bind to an explicit interface
        /// implementation, so these four members forward to the same-named members the class
        /// inherits rather than calling themselves.
        /// </summary>
        void ITLGCommandHandler.ReceiveCommand (ITLGNetworkManager manager, Command receiveCommand)
        {
            this.ReceiveCommand (manager, receiveCommand);
        }

        void ITLGCommandHandler.SendCommand (ITLGNetworkManager manager, Command receiveCommand)
        {
            this.SendCommand (manager, receiveCommand);
        }

        Command ITLGCommandHandler.GetCommandToSend (ITLGNetworkManager manager, string uid)
        {
            return this.GetCommandToSend (manager, uid);
        }

        List<ExampleCommandHandlerCommon.ClientDetails> ITLGCommandHandler.GetClients ()
        {
            return this.GetClients ();
        }

        #endregion


    }
}
