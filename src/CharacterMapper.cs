/*
 * Maps the CSV columns Name, Hp, Atk and Def, in that order, to Character properties.
 */
using CsvHelper.Configuration;
using CharacterController;
public class CharacterMapper : ClassMap<CharacterController.Character>
{
    public CharacterMapper()
    {
        Map(x => x.Name).Name("Name").Index(0);
        Map(x => x.Hp).Name("Hp").Index(1);
        Map(x => x.Atk).Name("Atk").Index(2);
        Map(x => x.Def).Name("Def").Index(3);
    }
}
