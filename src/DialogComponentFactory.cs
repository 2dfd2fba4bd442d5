/*
 * Turns dialog data into components. Each component's data is dispatched by its type() value
 * through a static dictionary to the matching constructor. The resulting components are then
 * wrapped in a DialogComponentContainer that carries the dialog's blocking flag.
 */
using System.Linq;
using System.Collections.Generic;

public class DialogComponentFactory
{

    delegate IDialogComponent ComponentFromDataFunction<T>(T data) where T : IDialogComponentData;

    private static IDialogComponent componentFromBasicTextData(IDialogComponentData data)
    {
        return DialogBasicTextComponent.newWithData((BasicTextDialogData) data);
    }

    private static IDialogComponent componentFromCharacterDialogData(IDialogComponentData data)
    {
        return DialogCharacterMessageComponent.newWithData ((CharacterDialogData)data);
    }

    /// <summary>
    /// A type() value with no entry here makes the dictionary lookup throw KeyNotFoundException.
    /// </summary>
    static Dictionary<DialogComponentType, ComponentFromDataFunction<IDialogComponentData>> componentFromDataFunctions = new Dictionary<DialogComponentType, ComponentFromDataFunction<IDialogComponentData> >
    {
        { DialogComponentType.basicText, componentFromBasicTextData },
        { DialogComponentType.characterMessage, componentFromCharacterDialogData }
    };

    public static IDialogComponent createComponentFromData(IDialogComponentData data)
    {
        return componentFromDataFunctions[data.type()](data);
    }
    
    public static IDialogComponentContainer createMainComponentFromDialogData(DialogData data)
    {
        // Select is lazy; ToList below forces every prefab to be instantiated here, in list order.
        var components = data.componentsData.Select(createComponentFromData);
        return new DialogComponentContainer(components.ToList(), data.blockUserInteraction);
    }

}
