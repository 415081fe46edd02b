BagSorter = {}
