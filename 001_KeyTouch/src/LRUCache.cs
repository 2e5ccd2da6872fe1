/*
 * Caches values made by a loader delegate, keyed by TKey, and keeps the keys in a list ordered
 * from least to most recently used. GetItem and ReloadItem load missing keys through the delegate
 * and move hits to the end of the list. RemoveItem and the eviction loop dispose values that
 * implement IDisposable before dropping them. Public lookups and removals lock on the key list, so
 * the dictionary and the list change together.
 */
using System;
using System.Collections.Generic;

namespace Braroren.KeyTouch
{
    /// <summary>
    /// Cache conservant les elements charges, les plus recemment utilises en dernier.
    /// </summary>
    /// <typeparam name="TKey">type de la clé utilisée pr la recherche</typeparam>
    /// <typeparam name="TValue">valeur contenu dans la cache</typeparam>
    public class LRUCache<TKey, TValue> : IDisposable
    {
        /// <summary>
        /// Fonction de chargement prédefinie par objet.
        /// </summary>
        public delegate TValue LoadItemFunc(TKey key);

        /// <summary>
        /// Elements de la cache indexes par leur cle.
        /// </summary>
        private Dictionary<TKey,TValue> _items;
        /// <summary>
        /// Keys ordered by use: index 0 is the least recently used and the last entry the most
        /// recent; it is kept in step with _items.
        /// </summary>
        private List<TKey> _keys;
        private LoadItemFunc _loadItem;
        /// <summary>
        /// Default limit when the one-argument constructor is used.
        /// </summary>
        private int _capacity = 1000;
        
        /// <summary>
        /// Constructeur 
        /// </summary>
        /// <param name="loadItem">fonction de chargement d'un element</param>
        public LRUCache(LoadItemFunc loadItem)
        {
            _items = new Dictionary<TKey, TValue>();
            _keys = new List<TKey>();
            _loadItem = loadItem;
        }

        public LRUCache(LoadItemFunc loadItem, int capacity)
            : this(loadItem)
        {
            _capacity = capacity;
        }

        private void AddItem(TKey key)
        {
            try
            {
                // The loader runs before either collection changes, so a loader exception leaves
                // both untouched and is only logged, and the key stays absent.
                _items.Add(key, _loadItem(key));
                _keys.Add(key);
            }
            catch (Exception ex)
            {
                KeyTouchApplication.Log(String.Format("Probleme sur la cle {0}", key), ex);
            }
        }

        private void MoveItemInLastPlace(TKey key)
        {
            // List.Remove scans linearly, then the key is appended, so it moves from its current
            // position to the end.
            _keys.Remove(key);
            _keys.Add(key);
        }

        private void CheckCapacity()
        {
            // Evicts from the front of _keys, the least recently used entry, until the count is at
            // or below _capacity: with capacity 2 and keys [a, b, c], a is disposed and removed.
            while (_items.Count > _capacity)
            {
                RemoveItem(_keys[0]);
            }
        }

        public void RemoveItem(TKey key)
        {
            lock (_keys)
            {
                if (_keys.Contains(key))
                {
                    // The value is disposed before it leaves the cache, so a caller still holding
                    // a removed disposable value must not use it.
                    IDisposable d = _items[key] as IDisposable;
                    if (d != null)
                        d.Dispose();
                    _keys.Remove(key);
                    _items.Remove(key);
                }
            }
        }

        public TValue GetItem(TKey key)
        {
            lock (_keys)
            {
                if (!_keys.Contains(key))
                {
                    AddItem(key);
                }
                else
                {
                    MoveItemInLastPlace(key);
                }
            }
            return _items[key];
        }

        public TValue ReloadItem(TKey key)
        {
            lock (_keys)
            {
                if (!_keys.Contains(key))
                {
                    AddItem(key);
                }
                else
                {
                    // Unlike AddItem, a loader exception here is not caught and propagates out of
                    // ReloadItem.
                    _items[key] = _loadItem(key);
                    MoveItemInLastPlace(key);
                }
            }
            return _items[key];
        }

        /// <summary>
        /// Libère toute les cellule de la mémoire.
        /// </summary>
        public void Dispose()
        {
            // Disposes every cached disposable value and empties both collections; the instance
            // stays usable and reloads on demand.
            if (_keys != null)
                _keys.Clear();

            if (_items != null)
            {
                foreach (TValue item in _items.Values)
                {
                    IDisposable d = item as IDisposable;
                    if (d != null)
                        d.Dispose();
                }
                _items.Clear();
            }
        }
    }

}
