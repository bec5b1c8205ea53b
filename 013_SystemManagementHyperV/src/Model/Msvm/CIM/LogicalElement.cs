namespace System.Management.HyperV.Model.Msvm.CIM
{
    /// <summary>
    /// A class derived from LogicalElement represents or can represents a 
    /// plug-in to a piece of hardware or an IC in a system design. This is 
    /// a more precise definition than what the definition was in V2.5. The 
    /// definition in V2.5 was 'any manageable component of a computer system'. 
    /// Examples of subclasses of this are Processors, Memory (chips), etc.
    /// LogicalElement objects might also be abstract. Examples are object 
    /// classes used to track the softer aspects of a system like its BIOS.
    /// CIM_LogicalElement is the root class for modeling of all components 
    /// (hardware/software/abstractions) of a System. In general a component 
    /// is logical if it is not scoped to a physical container (object). 
    /// This class acts as a 'metaschema element' allowing new modeling 
    /// components to extend it. As such, any component that extends this 
    /// class shall conform to the meta-schema definition for the property 
    /// named 'CreationClassName'. In this case, the property shall hold the 
    /// name of the extended class in its value.
    /// </summary>
    public abstract class LogicalElement
        : ManagedSystemElement
    {
        /// <summary>
        /// Only reachable from derived classes in this assembly or subclasses, since instances
        /// always wrap an existing WMI object.
        /// </summary>
        protected internal LogicalElement(ManagementObject wmiInstance) : base(wmiInstance) { }
    }
}
