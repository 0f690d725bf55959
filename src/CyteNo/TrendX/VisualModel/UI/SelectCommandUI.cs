/*
 * Provides three abstract command UI bases that fill their item lists when created. Each asks the
 * command's support object for the command's active set name and inserts the select, edit or
 * property items made for that set at the front of Items. A created flag means the items are
 * inserted at most once per instance, even if OnCreated runs again.
 */
using System.Windows;
using System.Windows.Controls;
using CyteNo.TrendX.Controls;

namespace CyteNo.TrendX.VisualModel.UI {
#region SelectCommandUI

public abstract class SelectCommandUI : CommandUI {

#region Fields

	bool created;

#endregion

	void EnsureCreated() {
		if( created ) {
			return;
		}
		// The flag is set before the items are built, so a failed build is not retried.
		created = true;

		var cs = Command.Support;
		var setName = cs.GetActiveSetName( Command );
		var items = cs.CreateSelectUIItems( setName );
		// Inserting at index 0 places the generated items ahead of any items already present.
		Items.InsertRange( 0, items );
	}

	protected override void OnCreated() {
		base.OnCreated();
		EnsureCreated();
	}

}

#endregion

#region EditCommandUI

public abstract class EditCommandUI : CommandUI {

#region Fields

	bool created;

#endregion

	void EnsureCreated() {
		if( created ) {
			return;
		}
		created = true;

		var cs = Command.Support;
		var setName = cs.GetActiveSetName( Command );
		var items = cs.CreateEditUIItems( setName );
		Items.InsertRange( 0, items );
	}

	protected override void OnCreated() {
		base.OnCreated();
		EnsureCreated();
	}

}

#endregion

#region PropertyCommandUI

public abstract class PropertyCommandUI : CommandUI {

#region Fields

	bool created;

#endregion

	void EnsureCreated() {
		if( created ) {
			return;
		}
		created = true;

		var cs = Command.Support;
		var setName = cs.GetActiveSetName( Command );
		var items = cs.CreatePropertyUIItems( setName );
		Items.InsertRange( 0, items );
	}

	protected override void OnCreated() {
		base.OnCreated();
		EnsureCreated();
	}

}

#endregion

}
