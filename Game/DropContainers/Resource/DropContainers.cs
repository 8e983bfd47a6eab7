/*
 * Asset listing the drop container models; a level object's component finds its model by uid,
 * taking the first match or null when none matches.
 */
using System.Collections.Generic;
using System.Linq;
using DropContainers.Models;
using UnityEngine;

namespace DropContainers.Resource
{
    /// <summary>The containers asset.</summary>
    public class DropContainers : ScriptableObject
    {
        [SerializeField] private List<DropContainerModel> _containers;

        public DropContainerModel Get(DropContainerComponent component) => _containers.FirstOrDefault(x => x.Uid == component.Uid);
    }
}
