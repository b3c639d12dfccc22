using System;
using System.Collections;

using System.ComponentModel;
using System.Security;
using NationalInstruments.Restricted;

namespace NationalInstruments.ModularInstruments.SystemServices.TimingServices
{
    /// <summary>
    /// Defines an ordered list of DeviceToSynchronize elements.
    /// </summary>
    [Serializable]
    public class TClockSynchronizableDevicesCollection : ICollection, IList
    {
        /// <summary>
        /// Holds DeviceToSynchronize wrappers only; every add and insert path stores wrappers, and
        /// the lookups cast each element back to DeviceToSynchronize.
        /// </summary>
        private ArrayList _deviceCollection;
        /// <summary>
        /// Copied onto each element when it is added through Add or Insert, so entries refer back
        /// to the owning TClock.
        /// </summary>
        private TClock _owner;

        /// <summary>
        /// Occurs after element is either added to the collection or removed from the collection.
        /// </summary>
        public event EventHandler CollectionChanged;

        /// <summary>
        /// Initializes a new instance of the TClockSynchronizableDevicesCollection class.
        /// </summary>
        public TClockSynchronizableDevicesCollection()
        {
            // Starts empty, so Count is 0 and every indexed access throws until something is
            // added.
            _deviceCollection = new ArrayList();
        }

        /// <summary>
        /// Gets or sets the TClock object that owns the current TClockSynchronizableDevicesCollection
        /// </summary>
        internal TClock Owner
        {
            // Changing the owner does not update elements already in the list; only elements added
            // afterwards take the new owner.
            get
            {
                return _owner;
            }
            set
            {
                _owner = value;
            }
        }

        /// <summary>
        /// Overloaded. Gets a DeviceToSynchronize element from the TClockSynchronizableDevicesCollection.
        /// </summary>
        /// <param name="device">
        /// Device whose element from the TClockSynchronizableDevicesCollection is to be obtained.
        /// </param>
        /// <returns>
        /// DeviceToSynchronize element from the TClockSynchronizableDevicesCollection corresponding to the specified Device.
        /// </returns>
        /// <exception cref="System.ArgumentNullException">
        /// The Device parameter is null.
        /// </exception>
        /// <exception cref="System.ArgumentException">
        /// The specified Device is not present in the TClockSynchronizableDevicesCollection.
        /// </exception>
        public DeviceToSynchronize this[ITClockSynchronizableDevice device]
        {
            get
            {
                if (null == device)
                {
                    throw ExceptionBuilderBase.ArgumentNull("device", Internal.ExceptionBuilder.GetCompleteErrorDescription(Internal.ExceptionBuilder.NullNotValidValue));
                }

                // Lookup goes by device reference, and the stored wrapper itself is returned, not
                // a copy.
                int index = this.GetIndexOfDevice(device);

                if (-1 == index)
                {
                    throw ExceptionBuilderBase.InvalidArgument("device", Internal.ExceptionBuilder.GetCompleteErrorDescription(device + Internal.ExceptionBuilder.DeviceNotPresent));
                }

                return (DeviceToSynchronize)_deviceCollection[index];
            }
        }

        /// <summary>
        /// Gets a DeviceToSynchronize element from the TClockSynchronizableDevicesCollection using the specified index.
        /// </summary>
        /// <param name="index">
        /// The zero-based index of the DeviceToSynchronize element to be obtained.
        /// </param>
        /// <returns>
        /// The DeviceToSynchronize element from the TClockSynchronizableDevicesCollection at the specified index.
        /// </returns>
        /// <exception cref="System.IndexOutOfRangeException">
        /// The value of index is invalid.-or-The collection is Empty
        /// </exception>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public DeviceToSynchronize this[int index]
        {
            [SecurityCritical]
            get
            {
                // Bounds are checked here so an invalid index throws the collection's own
                // IndexOutOfRange error rather than the inner list's exception.
                this.CheckIndex(index);
                return (DeviceToSynchronize)((IList)this)[index];
            }
        }

        
        object IList.this[int index]
        {
            [SecuritySafeCritical]
            get
            {
                this.CheckIndex(index);
                return _deviceCollection[index];
            }
            [SecuritySafeCritical]
            set
            {
                // The index is validated first, so a bad index reports IndexOutOfRange rather than
                // NotSupported. Elements cannot be replaced through the indexer.
                this.CheckIndex(index);
                throw ExceptionBuilderBase.NotSupported();
            }
        }

        /// <summary>
        /// Adds a DeviceToSynchronize element to the TClockSynchronizableDevicesCollection
        /// </summary>
        /// <param name="device">
        /// DeviceToSynchronize element to add to the TClockSynchronizableDevicesCollection
        /// </param>
        /// <returns>
        /// The index where the DeviceToSynchronize element has been added.
        /// </returns>
        /// <exception cref="System.ArgumentNullException">
        /// The DeviceToSynchronize is null.
        /// </exception>
        /// <exception cref="System.ArgumentException">
        /// The DeviceToSynchronize element has already been added to the TClockSynchronizableDevicesCollection.
        /// </exception>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [SecurityCritical]
        public int Add(DeviceToSynchronize device)
        {
            if (null == device)
            {
                throw ExceptionBuilderBase.ArgumentNull(Internal.ExceptionBuilder.GetCompleteErrorDescription(Internal.ExceptionBuilder.NullNotValidValue));
            }

            // Duplicates are judged by the wrapped Device reference, so a second wrapper around an
            // already-listed device is refused.
            if (this.Contains(device))
            {
                throw ExceptionBuilderBase.InvalidArgument("device", Internal.ExceptionBuilder.GetCompleteErrorDescription(Internal.ExceptionBuilder.DeviceAddedTwice));
            }

            // The element takes this collection's owner before it is stored, so anything reached
            // through the list already carries the owner.
            device.Owner = Owner;
            int index = _deviceCollection.Add(device);

            this.OnCollectionChanged();

            return index;
        }
        
        /// <summary>
        /// Adds the DeviceToSynchronize element[s] to the TClockSynchronizableDevicesCollection
        /// </summary>
        /// <param name="device">
        /// One or more comma-separated DeviceToSynchronize element[s] to add to the TClockSynchronizableDevicesCollection
        /// </param>
        /// <exception cref="System.ArgumentNullException">
        /// The DeviceToSynchronize is null.
        /// </exception>
        /// <exception cref="System.ArgumentException">
        /// The DeviceToSynchronize element has already been added to the TClockSynchronizableDevicesCollection.
        /// </exception>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [SecurityCritical]
        public void AddRange(params DeviceToSynchronize[] device)
        {
            // Every entry is checked, against the current contents and the earlier entries, before
            // anything is added, so a null, already-present or repeated entry throws with the
            // collection unchanged and no CollectionChanged raised.
            if (null == device)
            {
                throw ExceptionBuilderBase.ArgumentNull(Internal.ExceptionBuilder.GetCompleteErrorDescription(Internal.ExceptionBuilder.NullNotValidValue));
            }

            for (int i = 0; i < device.Length; i++)
            {
                if (null == device[i])
                {
                    throw ExceptionBuilderBase.ArgumentNull(Internal.ExceptionBuilder.GetCompleteErrorDescription(Internal.ExceptionBuilder.InvalidDeviceToSynchronizeWithinCollection + i));
                }

                if (this.Contains(device[i]) || 0 <= Array.FindIndex(device, 0, i, delegate(DeviceToSynchronize other) { return other.Device == device[i].Device; }))
                {
                    throw ExceptionBuilderBase.InvalidArgument("device", Internal.ExceptionBuilder.GetCompleteErrorDescription(Internal.ExceptionBuilder.DeviceAddedTwice));
                }
            }

            // Each Add raises CollectionChanged on its own, so adding three devices raises the
            // event three times.
            for (int i = 0; i < device.Length; i++)
            {
                this.Add(device[i]);
            }
        }

        /// <summary>
        /// Adds a TClock synchronizable device to the TClockSynchronizableDevicesCollection
        /// </summary>
        /// <param name="device">
        /// TClock synchronizable device to add to the TClockSynchronizableDevicesCollection
        /// </param>
        /// <returns>
        /// The index where the TClock synchronizable device has been added.
        /// </returns>
        /// <exception cref="System.ArgumentNullException">
        /// The ITClockSynchronizableDevice is null.
        /// </exception>
        /// <exception cref="System.ArgumentException">
        /// The ITClockSynchronizableDevice has already been added to the TClockSynchronizableDevicesCollection.
        /// </exception>
        public int Add(ITClockSynchronizableDevice device)
        {
            if (null == device)
            {
                throw ExceptionBuilderBase.ArgumentNull(Internal.ExceptionBuilder.GetCompleteErrorDescription(Internal.ExceptionBuilder.NullNotValidValue));
            }

            if (this.Contains(device))
            {
                throw ExceptionBuilderBase.InvalidArgument("device", Internal.ExceptionBuilder.GetCompleteErrorDescription(Internal.ExceptionBuilder.DeviceAddedTwice));
            }

            // The device is wrapped in a new DeviceToSynchronize, and the wrapper, not the device
            // itself, is what gets stored and returned by the indexers.
            DeviceToSynchronize deviceToAdd = new DeviceToSynchronize(device);
            deviceToAdd.Owner = Owner;
            int index = _deviceCollection.Add(deviceToAdd);

            this.OnCollectionChanged();

            return index;
        }

        /// <summary>
        /// Adds the TClock synchronizable device[s] to the TClockSynchronizableDevicesCollection
        /// </summary>
        /// <param name="device">
        /// One or more comma-separated TClock synchronizable device[s] to add to the collection
        /// </param>
        /// <exception cref="System.ArgumentNullException">
        /// The ITClockSynchronizableDevice is null.
        /// </exception>
        /// <exception cref="System.ArgumentException">
        /// The ITClockSynchronizableDevice has already been added to the collection.
        /// </exception>
        public void AddRange(params ITClockSynchronizableDevice[] device)
        {
            // Same two-pass pattern as the DeviceToSynchronize overload: a null, already-present or
            // repeated device is rejected before the collection is touched.
            if (null == device)
            {
                throw ExceptionBuilderBase.ArgumentNull(Internal.ExceptionBuilder.GetCompleteErrorDescription(Internal.ExceptionBuilder.NullNotValidValue));
            }

            for (int i = 0; i < device.Length; i++)
            {
                if (null == device[i])
                {
                    throw ExceptionBuilderBase.ArgumentNull(Internal.ExceptionBuilder.GetCompleteErrorDescription(Internal.ExceptionBuilder.InvalidITClockSynchronizableWithinCollection + i));
                }

                if (this.Contains(device[i]) || 0 <= Array.FindIndex(device, 0, i, delegate(ITClockSynchronizableDevice other) { return other == device[i]; }))
                {
                    throw ExceptionBuilderBase.InvalidArgument("device", Internal.ExceptionBuilder.GetCompleteErrorDescription(Internal.ExceptionBuilder.DeviceAddedTwice));
                }
            }

            // One CollectionChanged per added device, not one for the whole range.
            for (int i = 0; i < device.Length; i++)
            {
                this.Add(device[i]);
            }
        }
        
        [SecuritySafeCritical]
        int IList.Add(object value)
        {
            // Null is rejected outright; any other value is passed to the typed Add overload that
            // matches its type.
            if (value == null)
            {
                throw ExceptionBuilderBase.ArgumentNull(Internal.ExceptionBuilder.GetCompleteErrorDescription(Internal.ExceptionBuilder.NullNotValidValue));
            }

            int index;
            if (value is ITClockSynchronizableDevice)
            {
                index = Add(value as ITClockSynchronizableDevice);
            }
            else if (value.GetType().Equals(typeof(DeviceToSynchronize)))
            {
                index = Add(value as DeviceToSynchronize);
            }
            else
            {
                throw ExceptionBuilderBase.InvalidArgument("device", Internal.ExceptionBuilder.GetCompleteErrorDescription(Internal.ExceptionBuilder.ArgumentNotValid));
            }

            return index;
        }

        /// <summary>
        /// Removes the specified DeviceToSynchronize element from the TClockSynchronizableDevicesCollection
        /// </summary>
        /// <param name="device">
        /// The DeviceToSynchronize to remove from the TClockSynchronizableDevicesCollection
        /// </param>
        /// <exception cref="System.ArgumentNullException">
        /// The DeviceToSynchronize element is null
        /// </exception>
        /// <exception cref="System.ArgumentException">
        /// The DeviceToSynchronize to remove from the TClockSynchronizableDevicesCollection is not present
        /// </exception>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [SecurityCritical]
        public void Remove(DeviceToSynchronize device)
        {
            if (null == device)
            {
                throw ExceptionBuilderBase.ArgumentNull(Internal.ExceptionBuilder.GetCompleteErrorDescription(Internal.ExceptionBuilder.NullNotValidValue));
            }

            // A wrapper different from the stored one still removes the entry if it wraps the same
            // device.
            int index = this.GetIndexOfDevice(device);

            if (-1 == index)
            {
                throw ExceptionBuilderBase.InvalidArgument("device", Internal.ExceptionBuilder.GetCompleteErrorDescription(device + Internal.ExceptionBuilder.DeviceNotPresent));
            }

            // Only the first match is removed, and since Add refuses duplicates there is at most
            // one such entry from Add.
            _deviceCollection.RemoveAt(index);

            this.OnCollectionChanged();
        }

        /// <summary>
        /// Removes the specified TClock synchronizable device from the TClockSynchronizableDevicesCollection
        /// </summary>
        /// <param name="device">
        /// The TClock synchronizable device to remove to from the TClockSynchronizableDevicesCollection
        /// </param>
        /// <exception cref="System.ArgumentNullException">
        /// The ITClockSynchronizableDevice element is null
        /// </exception>
        /// <exception cref="System.ArgumentException">
        /// The ITClockSynchronizableDevice to remove from the TClockSynchronizableDevicesCollection is not present
        /// </exception>
        public void Remove(ITClockSynchronizableDevice device)
        {
            if (null == device)
            {
                throw ExceptionBuilderBase.ArgumentNull(Internal.ExceptionBuilder.GetCompleteErrorDescription(Internal.ExceptionBuilder.NullNotValidValue));
            }

            int index = this.GetIndexOfDevice(device);

            if (-1 == index)
            {
                throw ExceptionBuilderBase.InvalidArgument("device", Internal.ExceptionBuilder.GetCompleteErrorDescription(device + Internal.ExceptionBuilder.DeviceNotPresent));
            }

            _deviceCollection.RemoveAt(index);

            this.OnCollectionChanged();
        }

        [SecuritySafeCritical]
        void IList.Remove(object value)
        {
            // Null is rejected outright; any other value is passed to the typed Remove overload
            // that matches its type.
            if (value == null)
            {
                throw ExceptionBuilderBase.ArgumentNull("value");
            }

            if (value is ITClockSynchronizableDevice) { this.Remove(value as ITClockSynchronizableDevice); }

            else if (value.GetType().Equals(typeof(DeviceToSynchronize))) { this.Remove(value as DeviceToSynchronize); }

            else throw ExceptionBuilderBase.InvalidArgument("value", Internal.ExceptionBuilder.GetCompleteErrorDescription(Internal.ExceptionBuilder.ArgumentNotValid));
        }

        [SecuritySafeCritical]
        void IList.RemoveAt(int index)
        {
            // The index is validated before removal so that an out-of-range index throws without
            // changing the list or raising the event.
            this.CheckIndex(index);
            _deviceCollection.RemoveAt(index);
            this.OnCollectionChanged();
        }
        
        /// <summary>
        /// Determines whether a DeviceToSynchronize element is in the TClockSynchronizableDevicesCollection
        /// </summary>
        /// <param name="device">
        /// The DeviceToSynchronize element to locate in the TClockSynchronizableDevicesCollection
        /// </param>
        /// <returns>
        /// Boolean value indicating whether a DeviceToSynchronize element is in the TClockSynchronizableDevicesCollection
        /// </returns>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [SecurityCritical]
        public bool Contains(DeviceToSynchronize device)
        {
            // True whenever some stored wrapper holds the same device reference as the argument's
            // Device.
            return !(-1 == GetIndexOfDevice(device));
        }

        /// <summary>
        /// Determines whether a TClock synchronizable device is in the TClockSynchronizableDevicesCollection
        /// </summary>
        /// <param name="device">
        /// The TClock synchronizable device to locate in the TClockSynchronizableDevicesCollection
        /// </param>
        /// <returns>
        /// Boolean value indicating whether a TClock synchronizable device is in the TClockSynchronizableDevicesCollection
        /// </returns>
        public bool Contains(ITClockSynchronizableDevice device)
        {
            // True only when this exact device object is wrapped by one of the entries.
            return !(-1 == GetIndexOfDevice(device));
        }

        [SecuritySafeCritical]
        bool IList.Contains(object value)
        {
            // Null and unrecognised types report false instead of throwing.
            bool contains = false;
            if (value != null)
            {
                if (value is ITClockSynchronizableDevice)
                {
                    contains = Contains(value as ITClockSynchronizableDevice);
                }
                else if (value.GetType().Equals(typeof(DeviceToSynchronize)))
                {
                    contains = Contains(value as DeviceToSynchronize);
                }
            }

            return contains;
        }

        /// <summary>
        /// Removes all elements from the TClockSynchronizableDevicesCollection
        /// </summary>
        public void Clear()
        {
            // CollectionChanged is raised even when the collection was already empty.
            _deviceCollection.Clear();
            this.OnCollectionChanged();
        }

        
        [SecuritySafeCritical]
        void IList.Clear()
        {
            _deviceCollection.Clear();
            this.OnCollectionChanged();
        }

        /// <summary>
        /// Equality means the same number of entries and every device of the other collection
        /// present here, compared by device reference, so order does not matter. For example,
        /// devices A,B and B,A compare equal.
        /// </summary>
        [SecuritySafeCritical]
        public override bool Equals(object obj)
        {
            if (null == obj)
            {
                return false;
            }

            // Only the exact same runtime type compares equal, so a derived collection never
            // equals a base one.
            if (obj.GetType() != this.GetType())
            {
                return false;
            }

            TClockSynchronizableDevicesCollection collObj = obj as TClockSynchronizableDevicesCollection;

            if (Count != collObj.Count)
            {
                return false;
            }

            // Counts already match and Add refuses duplicates, so finding every device of the
            // other collection here shows the two sets hold the same devices.
            for (int i = 0; i < collObj.Count; i++)
            {
                if (!Contains(collObj[i]))
                {
                    return false;
                }
            }

            return true;
        }

        [SecuritySafeCritical]
        public override int GetHashCode()
        {
            // The hash combines the devices held, in any order, so collections that compare equal
            // hash alike.
            int hash = 0;
            for (int i = 0; i < _deviceCollection.Count; i++)
            {
                hash ^= (_deviceCollection[i] as DeviceToSynchronize).Device.GetHashCode();
            }

            return hash;
        }

        /// <summary>
        /// Gets the number of elements contained in the TClockSynchronizableDevicesCollection
        /// </summary>
        public int Count
        {
            get
            {
                return _deviceCollection.Count;
            }
        }

        int ICollection.Count
        {
            [SecuritySafeCritical]
            get
            {
                return _deviceCollection.Count;
            }
        }

        bool ICollection.IsSynchronized
        {
            [SecuritySafeCritical]
            get
            {
                // Reports the inner list's synchronisation, which the collection itself does not
                // add to.
                return _deviceCollection.IsSynchronized;
            }
        }

        object ICollection.SyncRoot
        {
            [SecuritySafeCritical]
            get
            {
                // Callers who need to lock the collection should lock on this inner list object.
                return _deviceCollection.SyncRoot;
            }
        }

        [SecuritySafeCritical]
        void ICollection.CopyTo(Array array, int index)
        {
            _deviceCollection.CopyTo(array, index);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [SecurityCritical]
        public void CopyTo(DeviceToSynchronize[] destinationArray, int index)
        {
            if (null == destinationArray)
            {
                throw ExceptionBuilderBase.ArgumentNull("destinationArray", Internal.ExceptionBuilder.GetCompleteErrorDescription("destinationArray"));
            }

            // Negative indexes throw out-of-range before the length checks run.
            if (index < 0)
            {
                throw ExceptionBuilderBase.ArgumentOutOfRange("index", Internal.ExceptionBuilder.GetCompleteErrorDescription("index"));
            }
            
            // An index equal to the array length is refused even when the collection is empty.
            if (index == destinationArray.Length || index > destinationArray.Length)
            {
                throw ExceptionBuilderBase.InvalidArgument("index", Internal.ExceptionBuilder.GetCompleteErrorDescription("Value for index is greater or equal to the length of the destination array"));
            }

            // The whole collection has to fit after index. For example, with an array of length 5
            // and index 2 there is room for 3 entries, so a collection of 3 fits and a collection
            // of 4 throws.
            if (_deviceCollection.Count > destinationArray.Length - index)
            {
                throw ExceptionBuilderBase.InvalidArgument("index", Internal.ExceptionBuilder.GetCompleteErrorDescription("Not enough space in the destination array"));
            }

            // The destination receives new wrappers around the same devices, not the stored
            // elements, so changes made to the copies do not reach the entries in this collection.
            for (int i = 0; i < _deviceCollection.Count; i++)
            {
                destinationArray[index++] = new DeviceToSynchronize((_deviceCollection[i] as DeviceToSynchronize).Device);
            }
        }

        [SecuritySafeCritical]
        IEnumerator IEnumerable.GetEnumerator()
        {
            // Enumerates the stored wrappers in list order.
            return _deviceCollection.GetEnumerator();
        }

        bool IList.IsFixedSize
        {
            [SecuritySafeCritical]
            get
            {
                return _deviceCollection.IsFixedSize;
            }
        }

        [SecuritySafeCritical]
        int IList.IndexOf(object value)
        {
            // Null yields -1, while a non-null value of any other type throws.
            int indexOfDevice = -1;
            if (value != null)
            {
                if (value is ITClockSynchronizableDevice)
                {
                    indexOfDevice = GetIndexOfDevice(value as ITClockSynchronizableDevice);
                }
                else if (value.GetType().Equals(typeof(DeviceToSynchronize)))
                {
                    indexOfDevice = GetIndexOfDevice(value as DeviceToSynchronize);
                }
                else
                {
                    throw ExceptionBuilderBase.InvalidArgument("value", Internal.ExceptionBuilder.GetCompleteErrorDescription(Internal.ExceptionBuilder.ArgumentNotValid));
                }
            }

            return indexOfDevice;
        }

        /// <summary>
        /// Returns -1 when the device is not present.
        /// </summary>
        public int IndexOf(ITClockSynchronizableDevice value)
        {
            return GetIndexOfDevice(value);
        }

        public int IndexOf(DeviceToSynchronize value)
        {
            return GetIndexOfDevice(value);
        }

        [SecuritySafeCritical]
        void IList.Insert(int index, object value)
        {
            // The index is checked before the value, so a bad index is reported even when the
            // value is also null.
            this.CheckCanInsert(index);
            
            if (value == null)
            {
                throw ExceptionBuilderBase.ArgumentNull("value");
            }

            if (value.GetType() == typeof(DeviceToSynchronize)) { this.Insert(index, (value as DeviceToSynchronize)); }

            else if (value is ITClockSynchronizableDevice)
            {
                // The device is wrapped and given this collection's owner before it is placed in
                // the list.
                this.Insert(index, value as ITClockSynchronizableDevice);
            }

            else throw ExceptionBuilderBase.InvalidArgument("value", Internal.ExceptionBuilder.GetCompleteErrorDescription(Internal.ExceptionBuilder.ArgumentNotValid));
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [SecurityCritical]
        public void Insert(int index, DeviceToSynchronize deviceToSynchronize)
        {
            // Null is rejected before the index check, so a null argument reports ArgumentNull
            // even for an out-of-range index.
            if (null == deviceToSynchronize)
            {
                throw ExceptionBuilderBase.ArgumentNull("deviceToSynchronize", Internal.ExceptionBuilder.GetCompleteErrorDescription("deviceToSynchronize"));
            }

            this.CheckCanInsert(index);

            if (this.Contains(deviceToSynchronize))
            {
                throw ExceptionBuilderBase.InvalidArgument("deviceToSynchronize", Internal.ExceptionBuilder.GetCompleteErrorDescription(Internal.ExceptionBuilder.DeviceAddedTwice));
            }

            // As in Add, the element takes this collection's owner before it is stored.
            deviceToSynchronize.Owner = Owner;
            _deviceCollection.Insert(index, deviceToSynchronize);

            this.OnCollectionChanged();
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [SecurityCritical]
        public void Insert(int index, ITClockSynchronizableDevice device)
        {
            if (null == device)
            {
                throw ExceptionBuilderBase.ArgumentNull("deviceToSynchronize", Internal.ExceptionBuilder.GetCompleteErrorDescription("deviceToSynchronize"));
            }

            this.CheckCanInsert(index);

            // A new wrapper is created around the device and inserted at the given position.
            this.Insert(index, new DeviceToSynchronize(device));
        }

        bool IList.IsReadOnly
        {
            [SecuritySafeCritical]
            get
            {
                // Read-only status is reported from the inner list's fixed-size flag.
                return _deviceCollection.IsFixedSize;
            }
        }

        /// <summary>
        /// The null check covers the case of no subscribers, where raising the event would
        /// otherwise throw.
        /// </summary>
        private void OnCollectionChanged()
        {
            if (null != CollectionChanged)
            {
                CollectionChanged(this, new EventArgs());
            }
        }

        /// <summary>
        /// Matches by reference identity of the wrapped Device, not by the wrapper, so two
        /// different DeviceToSynchronize objects wrapping the same device count as the same entry.
        /// A null argument yields -1.
        /// </summary>
        private int GetIndexOfDevice(DeviceToSynchronize device)
        {
            if (device != null)
            {
                for (int i = 0; i < _deviceCollection.Count; i++)
                {
                    if ((_deviceCollection[i] as DeviceToSynchronize).Device == device.Device)
                        return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// Reference comparison against each stored wrapper's Device, so a device equal by value
        /// but not the same object is not found. Returns the first match, or -1 when absent or when
        /// the collection is empty.
        /// </summary>
        private int GetIndexOfDevice(ITClockSynchronizableDevice device)
        {
            for (int i = 0; i < _deviceCollection.Count; i++)
            {
                if ((_deviceCollection[i] as DeviceToSynchronize).Device == device)
                    return i;
            }

            return -1;
        }

        /// <summary>
        /// Valid indexes run from 0 to Count - 1, so on an empty collection every index throws.
        /// </summary>
        private void CheckIndex(int index)
        {
            if (0 == this._deviceCollection.Count || index < 0 || index >= this._deviceCollection.Count)
            {
                throw ExceptionBuilderBase.IndexOutOfRange(Internal.ExceptionBuilder.GetCompleteErrorDescription("Invalid index into DevicesToSynchronize collection"));
            }
        }

        /// <summary>
        /// Insert accepts 0 through Count inclusive; an index equal to Count appends at the end.
        /// </summary>
        private void CheckCanInsert(int index)
        {
            if (index < 0 || index > _deviceCollection.Count)
            {
                throw ExceptionBuilderBase.IndexOutOfRange(Internal.ExceptionBuilder.GetCompleteErrorDescription("Invalid index into DevicesToSynchronize collection"));
            }
        }
    }
}
