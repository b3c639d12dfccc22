/*
 * Tests the device collection that each TClock owns: how the constructor, Add, AddRange, Insert
 * and Remove wrap, place and refuse devices, how lookups match, and when CollectionChanged fires.
 * Each test builds TestDevice instances, gets the collection through DevicesToSynchronize and
 * counts events with an anonymous handler. The expected counts show one event for each device
 * added, inserted or removed, but a single event for Clear. Devices match by reference, whether
 * passed bare or wrapped in a new DeviceToSynchronize.
 */
using System;
using System.Collections;
using Xunit;

namespace NationalInstruments.ModularInstruments.SystemServices.TimingServices.Tests
{
    public class DeviceCollectionTests
    {
        /// <summary>
        /// The TClock constructor wraps each device in a DeviceToSynchronize and keeps the argument
        /// order. A null array or a null element throws ArgumentNullException.
        /// </summary>
        [Fact]
        public void ConstructorWrapsEachDeviceAndRefusesNulls()
        {
            TestDevice first = new TestDevice();
            TestDevice second = new TestDevice();

            TClock tClock = new TClock(first, second);

            Assert.Equal(2, tClock.DevicesToSynchronize.Count);
            Assert.Same(first, tClock.DevicesToSynchronize[0].Device);
            Assert.Same(second, tClock.DevicesToSynchronize[1].Device);
            Assert.Throws<ArgumentNullException>(() => new TClock((ITClockSynchronizableDevice[])null));
            Assert.Throws<ArgumentNullException>(() => new TClock(first, null));
        }

        [Fact]
        public void AddAndAddRangeRaiseCollectionChangedAndRefuseDuplicates()
        {
            TClockSynchronizableDevicesCollection devices = new TClock().DevicesToSynchronize;
            int changes = 0;
            devices.CollectionChanged += delegate { changes++; };
            TestDevice first = new TestDevice();
            TestDevice second = new TestDevice();
            TestDevice third = new TestDevice();

            Assert.Equal(0, devices.Add(first));
            Assert.Equal(1, devices.Add(new DeviceToSynchronize(second)));
            // A duplicate is detected by its device, whether it is passed bare or inside a fresh
            // wrapper.
            Assert.Throws<ArgumentException>(() => devices.Add(first));
            Assert.Throws<ArgumentException>(() => devices.Add(new DeviceToSynchronize(second)));
            // AddRange is all or nothing: a call that fails on a duplicate or a null leaves the
            // count at 2 and raises no event. That is why third can still be added later.
            Assert.Throws<ArgumentException>(() => devices.AddRange(third, first));
            Assert.Throws<ArgumentNullException>(() => devices.AddRange(third, null));
            Assert.Equal(2, devices.Count);
            Assert.Equal(2, changes);

            // Events fire per device, not per call: 2 from the Adds, 2 from this AddRange and 1
            // from the next make 5.
            devices.AddRange(third, new TestDevice());
            devices.AddRange(new DeviceToSynchronize(new TestDevice()));

            Assert.Equal(5, devices.Count);
            Assert.Equal(5, changes);
        }

        [Fact]
        public void RemoveContainsAndIndexOfFindDevicesByReference()
        {
            TestDevice first = new TestDevice();
            TestDevice second = new TestDevice();
            TClockSynchronizableDevicesCollection devices = new TClock(first, second).DevicesToSynchronize;
            int changes = 0;
            devices.CollectionChanged += delegate { changes++; };

            // A fresh wrapper around second matches the stored element, so lookups compare devices
            // by reference. An unknown device gives -1.
            Assert.True(devices.Contains(second));
            Assert.True(devices.Contains(new DeviceToSynchronize(second)));
            Assert.Equal(1, devices.IndexOf(second));
            Assert.Equal(-1, devices.IndexOf(new TestDevice()));

            // Removing first moves second to index 0. Each removal raises one event. Removing a
            // device that is absent throws ArgumentException, and a null device throws
            // ArgumentNullException.
            devices.Remove(new DeviceToSynchronize(first));
            Assert.False(devices.Contains(first));
            Assert.Equal(0, devices.IndexOf(new DeviceToSynchronize(second)));
            devices.Remove(second);

            Assert.Equal(0, devices.Count);
            Assert.Equal(2, changes);
            Assert.Throws<ArgumentException>(() => devices.Remove(second));
            Assert.Throws<ArgumentNullException>(() => devices.Remove((ITClockSynchronizableDevice)null));
        }

        [Fact]
        public void IndexersReturnStoredElementsAndRefuseBadKeys()
        {
            TestDevice first = new TestDevice();
            TClockSynchronizableDevicesCollection devices = new TClock(first).DevicesToSynchronize;

            Assert.Same(devices[0], devices[first]);
            // An integer index outside 0 to Count-1 throws IndexOutOfRangeException and an unknown
            // device key throws ArgumentException. The IList setter is not supported, so an
            // element cannot be replaced in place.
            Assert.Throws<IndexOutOfRangeException>(() => devices[1]);
            Assert.Throws<IndexOutOfRangeException>(() => devices[-1]);
            Assert.Throws<ArgumentException>(() => devices[new TestDevice()]);
            Assert.Throws<ArgumentNullException>(() => devices[(ITClockSynchronizableDevice)null]);
            Assert.Throws<NotSupportedException>(() => ((IList)devices)[0] = devices[0]);
        }

        [Fact]
        public void ClearCopyToAndEqualsWorkOnTheWholeCollection()
        {
            TestDevice first = new TestDevice();
            TestDevice second = new TestDevice();
            TClockSynchronizableDevicesCollection devices = new TClock(first, second).DevicesToSynchronize;

            // Equals compares which devices are present and ignores order. A different device or a
            // different count makes the collections unequal.
            Assert.True(devices.Equals(new TClock(second, first).DevicesToSynchronize));
            Assert.False(devices.Equals(new TClock(first, new TestDevice()).DevicesToSynchronize));
            Assert.False(devices.Equals(new TClock(first).DevicesToSynchronize));

            DeviceToSynchronize[] copies = new DeviceToSynchronize[3];
            // Copying two elements from index 1 fills slots 1 and 2 of the three. Starting at 2 or
            // 3 leaves too little room and throws ArgumentException.
            devices.CopyTo(copies, 1);
            Assert.Same(first, copies[1].Device);
            Assert.Same(second, copies[2].Device);
            Assert.Throws<ArgumentException>(() => devices.CopyTo(copies, 2));
            Assert.Throws<ArgumentException>(() => devices.CopyTo(copies, 3));
            Assert.Throws<ArgumentOutOfRangeException>(() => devices.CopyTo(copies, -1));
            Assert.Throws<ArgumentNullException>(() => devices.CopyTo(null, 0));

            int changes = 0;
            devices.CollectionChanged += delegate { changes++; };
            // Clear removes both devices but raises only one event.
            devices.Clear();
            Assert.Equal(0, devices.Count);
            Assert.Equal(1, changes);
        }

        [Fact]
        public void DeviceOutsideATClockAndAnEmptyTClockAreRefused()
        {
            // A wrapper that was never placed in a TClock throws InvalidOperationException when
            // its properties are read or set. IsDone throws the same exception on a TClock with no
            // devices.
            DeviceToSynchronize device = new DeviceToSynchronize(new TestDevice());

            Assert.Throws<InvalidOperationException>(() => device.SampleClockDelay);
            Assert.Throws<InvalidOperationException>(() => device.StartTriggerMaster = new TestDevice());
            Assert.Throws<InvalidOperationException>(() => new TClock().IsDone);
        }

        [Fact]
        public void IListMembersHandleADevice()
        {
            TestDevice first = new TestDevice();
            TestDevice second = new TestDevice();
            // Through the non-generic IList, Add and Insert accept a bare device and the indexer
            // returns the DeviceToSynchronize wrapper. An object that is not a device is refused
            // with ArgumentException.
            IList devices = new TClock().DevicesToSynchronize;

            Assert.Equal(0, devices.Add(first));
            Assert.True(devices.Contains(first));
            Assert.Equal(0, devices.IndexOf(first));
            devices.Insert(0, second);
            Assert.Equal(1, devices.IndexOf(first));
            Assert.Same(second, ((DeviceToSynchronize)devices[0]).Device);
            devices.Remove(first);

            Assert.False(devices.Contains(first));
            Assert.Single(devices);
            Assert.Throws<ArgumentException>(() => devices.Add("not a device"));
        }

        [Fact]
        public void InsertedDeviceBelongsToTheTClockAndRaisesCollectionChanged()
        {
            TestDevice first = new TestDevice();
            TClock tClock = new TClock(first);
            int changes = 0;
            tClock.DevicesToSynchronize.CollectionChanged += delegate { changes++; };
            TestDevice second = new TestDevice();
            TestDevice third = new TestDevice();

            // Insert accepts a bare device or a wrapper. The count is 3 at the IList insert at
            // index 3, so that insert appends. Three inserts raise three events, and inserting
            // second again is refused with no change to the count or the event total.
            tClock.DevicesToSynchronize.Insert(0, second);
            tClock.DevicesToSynchronize.Insert(1, new DeviceToSynchronize(third));
            ((IList)tClock.DevicesToSynchronize).Insert(3, new DeviceToSynchronize(new TestDevice()));
            Assert.Throws<ArgumentException>(() => tClock.DevicesToSynchronize.Insert(0, second));

            Assert.Equal(4, tClock.DevicesToSynchronize.Count);
            Assert.Equal(3, changes);
            // Setting StartTriggerMaster on every element succeeds, which shows each inserted
            // device belongs to this TClock. A device outside a TClock throws on that setter.
            for (int i = 0; i < tClock.DevicesToSynchronize.Count; i++)
            {
                DeviceToSynchronize device = tClock.DevicesToSynchronize[i];
                device.StartTriggerMaster = first;
                Assert.Same(first, device.StartTriggerMaster);
            }
            // An index past the count throws IndexOutOfRangeException, the same exception the int
            // indexer uses.
            Assert.Throws<IndexOutOfRangeException>(() => tClock.DevicesToSynchronize.Insert(9, new TestDevice()));
        }
    }
}
