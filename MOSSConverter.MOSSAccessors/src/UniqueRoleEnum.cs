/*
 * Declares a parameterless void delegate and ten role kinds; SiteAccessor uses their numbers 0 to
 * 9 as indexes into its role name table.
 */
namespace MOSSConverter.MOSSAccessors
{
    public delegate void CreatedListField();

    public enum UniqueRoleEnum
    {
        UNIQUE_ROLE_CREATER = 0,
        UNIQUE_ROLE_CREATER_NODELETE = 1,
        UNIQUE_ROLE_EDITOR = 2,
        UNIQUE_ROLE_EDITOR_NODELETE = 3,
        UNIQUE_ROLE_DESIGNER = 4,
        UNIQUE_ROLE_DESIGNER_NODELETE = 5,
        UNIQUE_ROLE_ADMINISTRATOR = 6,
        UNIQUE_ROLE_ADMINISTRATOR_NODELETE = 7,
        UNIQUE_ROLE_DEPOSITOR = 8,
        UNIQUE_ROLE_READER = 9,
    }
}
