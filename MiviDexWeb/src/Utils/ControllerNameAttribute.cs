/*
 * Lets a controller class set its controller name by attribute; the convention, run for each
 * controller model, copies that name over the default one.
 */
using System;
using System.Linq;
using Microsoft.AspNetCore.Mvc.ApplicationModels;

namespace MiviDex.Web.Utils;

[AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
public class ControllerNameAttribute : Attribute
{
    public ControllerNameAttribute(string name)
    {
        Name = name;
    }

    public string Name { get; }
}

public class ControllerNameAttributeConvention : IControllerModelConvention
{
    public void Apply(ControllerModel controller)
    {
        var attribute = controller.Attributes.OfType<ControllerNameAttribute>().SingleOrDefault();
        // Without the attribute, the default name stays unchanged.
        if (attribute != null) controller.ControllerName = attribute.Name;
    }
}
