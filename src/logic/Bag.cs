using System.Collections.Generic;
using UnityEngine;

namespace logic {
	public class Bag {
		public delegate void FuncUpdateBag(int slotIndex, string itemName, uint itemCnt);

		// The actual bag - a simple list
		List<Slot> _slots;
		// Called every time the data in the bag has changed (added/removed).
		// To manage objects while the data is stored in _slots
		List<FuncUpdateBag> _funcsUpdateBag = new List<FuncUpdateBag>();
		// Used to store an item in a slot
		class Slot {
			public string name;
			public uint count;
		}

        public Bag(int size) {
			setSize(size);
		}

		public void pushFuncUpdateBag(FuncUpdateBag funcUpdateBag) {
			_funcsUpdateBag.Add(funcUpdateBag);
		}

		public bool Add(string name, uint howMany) {
            if (howMany > Common.slotCapacity) return false;

            for (int i = 0; i < _slots.Count; i++) {
				var slot = _slots[i];

				if (slot.name == name && (slot.count + howMany) <= Common.slotCapacity) {
					slot.count += howMany;
					foreach (var f in _funcsUpdateBag) {
						f(i, slot.name, slot.count);
					}
					return true;
				}
			}

			for (int i = 0; i < _slots.Count; i++) {
				var slot = _slots[i];

				if (slot.count == 0) {
                    slot.name = name;
					slot.count = howMany;
					foreach (var f in _funcsUpdateBag) {
						f(i, slot.name, slot.count);
					}
					return true;
				}
			}
			return false;
		}

		public void resetBag() {
			for (int i = 0; i < _slots.Count; i++) {
				var slot = _slots[i];
				foreach (var f in _funcsUpdateBag) {
					f(i, slot.name, slot.count);
				}
			}
		}

		public void setSize(int size) {
            _slots = new List<Slot>(size);
			for (int i = 0; i < size; i++) {
				_slots.Insert(i, new Slot());
			}
		}


		/// <summary>
		/// Get the amount of items in the bag that matches the specified name
		/// </summary>
		public uint getCount(string name) {
			uint count = 0;
            foreach (var slot in _slots) {
				if (slot.name == name) {
					count += slot.count;
				}
			}
			return count;
		}
	}
}
