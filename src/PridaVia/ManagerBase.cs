/*
 * An empty class: it declares no fields, properties or methods.
 */
using UnityEngine;

namespace PridaVia
{
    public class ManagerBase
    {

    }
}
